/*
 * Layout and persistence data for the editor box that represents one tree node. It holds a group
 * rectangle, a link button rectangle positioned inside that group, a visibility flag, a colour and
 * a title. Resize and SetLink derive sizes and positions from an entry count using the pixel
 * constants. Load and Save round-trip the flag and the two rectangles through XML attributes,
 * which are written with the invariant culture so the decimal separator does not depend on the
 * machine's locale.
 */
using UnityEngine;
using System.Xml;
using System.Globalization;

namespace SmartTree
{
    public class Group
    {
        public Rect rectGrp = new Rect(0, 0, 0, 0);
        public Rect rectBtn = new Rect(0, 0, 0, 0);
        public Rect linkTo = new Rect(0, 0, 0, 0);
        public bool show = true;
        public Color color = Color.gray;

        // Default title
        public string title = "Unknown Group";

        /// <summary>
        /// Reset picks a colour by the plan's integer value, so plan value 0 maps to red, 1 to
        /// blue, and so on through this list.
        /// </summary>
        public static Color[] clrList = {
				Color.red,
				Color.blue,
				Color.magenta,
				Color.cyan,
				Color.green,
				Color.yellow
		};

        public const float titleSize = 55.0f;
        public const float bottomSize = 5.0f;
        public const float nodeSize = 20.0f;
        public const float pandSize = 10.0f;
        public const float localWidth = 150.0f;

        public Group()
        {
        }

        public void Reset(PlanType plan)
        {
            title = plan + " Gourp";
            color = clrList[(int)plan];
        }

        public void Reset(float x, float y)
        {
            // Places the box one column to the right of the given point at x + 150 + 10, so a
            // parent at x = 0 puts the child at x = 160.
            rectGrp.x = x + localWidth + pandSize;
            rectGrp.y = y;
        }

        public void Resize(int count)
        {
            rectGrp.width = localWidth;
            // Height grows by one 30-pixel row per entry: with count = 3 it is 55 + 5 + 30 * 3 =
            // 150.
            rectGrp.height = titleSize + bottomSize + (nodeSize + pandSize) * count;
        }

        public void SetLink(int count, Rect offset)
        {
            rectBtn.x = nodeSize;
            // The button sits in row count below the title, so count = 2 gives y = 55 + 60 = 115.
            // linkTo is the same rectangle shifted by offset into the caller's coordinates.
            rectBtn.y = titleSize + (nodeSize + pandSize) * count;
            rectBtn.width = 127.0f;
            rectBtn.height = nodeSize;
            linkTo = rectBtn;
            linkTo.x += offset.x;
            linkTo.y += offset.y;
        }

        public void GetRect(XmlElement elem, ref Rect rc)
        {
            rc.x = float.Parse(elem.GetAttribute("x"), CultureInfo.InvariantCulture);
            rc.y = float.Parse(elem.GetAttribute("y"), CultureInfo.InvariantCulture);
            rc.width = float.Parse(elem.GetAttribute("width"), CultureInfo.InvariantCulture);
            rc.height = float.Parse(elem.GetAttribute("height"), CultureInfo.InvariantCulture);
        }

        public void SetRect(XmlElement elem, Rect rc)
        {
            elem.SetAttribute("x", rc.x.ToString(CultureInfo.InvariantCulture));
            elem.SetAttribute("y", rc.y.ToString(CultureInfo.InvariantCulture));
            elem.SetAttribute("width", rc.width.ToString(CultureInfo.InvariantCulture));
            elem.SetAttribute("height", rc.height.ToString(CultureInfo.InvariantCulture));
        }

        public void Load(XmlElement elem)
        {
            this.show = bool.Parse(elem.GetAttribute("show"));

            XmlElement ndGrp = elem.SelectSingleNode("rect") as XmlElement;
            XmlElement ndBtn = elem.SelectSingleNode("linkTo") as XmlElement;
            
            // Only rectBtn is stored, under the linkTo element; the linkTo field itself is not
            // saved and is rebuilt by SetLink.
            this.GetRect(ndGrp, ref this.rectGrp);
            this.GetRect(ndBtn, ref this.rectBtn);
        }

        public void Save(XmlElement elem, XmlDocument doc)
        {
            elem.SetAttribute("show", this.show.ToString());

            XmlElement ndGrp = doc.CreateElement("rect");
            XmlElement ndBtn = doc.CreateElement("linkTo");
            
            this.SetRect(ndGrp, this.rectGrp);
            elem.AppendChild(ndGrp);
            this.SetRect(ndBtn, this.rectBtn);
            elem.AppendChild(ndBtn);
        }
    }
}
