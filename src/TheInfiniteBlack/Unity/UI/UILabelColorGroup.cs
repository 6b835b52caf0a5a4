/*
 * Exposes the colour of the UILabel on the same object, read and written straight through the
 * group's target.
 */
using UnityEngine;

namespace TheInfiniteBlack.Unity.UI
{
    [RequireComponent(typeof(UILabel))]
    public class UILabelColorGroup : UIWidgetPropertyGroup<UILabel>
    {
        public Color color
        {
            get { return target.color; }
            set { target.color = value; }
        }
    }
}
