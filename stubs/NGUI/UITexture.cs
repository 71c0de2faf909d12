// Stand-in for NGUI UITexture: a widget showing a whole texture, used by src/ only as a type.
using UnityEngine;

public class UITexture : UIWidget
{
}
