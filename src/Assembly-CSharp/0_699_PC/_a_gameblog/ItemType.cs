using UnityEngine;

public enum ItemType
{
    ITEM_FOOD = 1,
    ITEM_WATER = 2,
    ITEM_SHAMPOO = 3,
    ITEM_BRUSH = 4,
    ITEM_TOY = 5,
    ITEM_HAT = 6,
    ITEM_GLASSES = 7,
    ITEM_CHAIN = 8,
    ITEM_CLOTHS = 9,
    ITEM_SHOES = 10,
    ITEM_BOOK = 11,
    ITEM_FURNITURETPL = 12,
    ITEM_FURNITURE = 13,
    ITEM_SNACKFOOD = 14,
    ITEM_PIGGYBANK = 15,
    ITEM_GEMS = 16,
    ITEM_WALLPAPER = 17,
    ITEM_CARPET = 18,
    ITEM_FLOORBOARD = 19,
    ITEM_SOFA = 20,
};
