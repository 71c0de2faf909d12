/*
 * Six play states numbered 0 to 5; PLAYSTATE_FREE is the zero default.
 */
using UnityEngine;

public enum PlayState
{
    PLAYSTATE_FREE,
    PLAYSTATE_FEED,
    PLAYSTATE_TOUTCH,
    PLAYSTATE_MATCH,
    PLAYSTATE_PROP,
    PLAYSTATE_WASH,
};
