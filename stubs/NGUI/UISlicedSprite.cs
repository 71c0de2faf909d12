// Stand-in for NGUI UISlicedSprite: a nine-sliced sprite, used by src/ only as a type.
using UnityEngine;

public class UISlicedSprite : UISprite
{
}
