/*
 * Delegate receiving a success flag and a text string, and returning no value.
 */
using UnityEngine;

public delegate void ProtoCallback(bool ok, string text);
