/*
 * Twelve pack page values run from 1 to 12, so a default zero matches no member.
 */
using UnityEngine;

public enum SelPackPage
{
    ITEM_ARTICLE = 1,
    ITEM_TREASURES = 2,
    ITEM_DRUGS = 3,
    ITEM_DEBRIS = 4,
    ITEM_HAT = 5,
    ITEM_GLASSES = 6,
    ITEM_CHAIN = 7,
    ITEM_CLOTHS = 8,
    ITEM_SHOES = 9,
    ITEM_FURNITURE = 10,
    ITEM_WALLPAPER = 11,
    ITEM_FLOORBOARD = 12,
}
