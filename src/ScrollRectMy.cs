/*
 * ScrollRect subclass that adds nothing and behaves exactly like ScrollRect.
 */
using UnityEngine.UI;

public class ScrollRectMy : ScrollRect
{
}
