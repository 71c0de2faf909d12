/*
 * Delegate type that takes no arguments and returns no value.
 */
using UnityEngine;

public delegate void LocateCallback();
