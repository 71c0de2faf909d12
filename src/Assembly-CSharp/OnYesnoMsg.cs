/*
 * Delegate receiving a single bool named yes, and returning no value.
 */
using UnityEngine;

public delegate void OnYesnoMsg(bool yes);
