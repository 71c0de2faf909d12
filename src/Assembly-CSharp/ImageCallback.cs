/*
 * Delegate receiving a success flag and a Texture, and returning no value.
 */
using UnityEngine;

public delegate void ImageCallback(bool ok, Texture tex);
