/*
 * Three menu states numbered 0 to 2; MenuClose is the zero default.
 */
using UnityEngine;

public enum MenuState
{
    MenuClose,
    MenuMove,
    MenuMain
}
