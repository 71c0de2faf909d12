/*
 * Delegate receiving one float named elapsed, and returning no value.
 */
using UnityEngine;
public delegate void OnSlideFunc(float elapsed);
