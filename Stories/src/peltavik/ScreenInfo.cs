/*
 * Serializable Button and TextBox records describe a UI element's screen rectangle, with the
 * origin at the top left, built from a RectTransform through UIUtils.GetScreenSpaceRect.
 * GenericUIList and ScreenInfo keep nothing: AddItem returns the list itself, the list factories
 * return null, and the failure queries report false and an empty reason.
 */
using UnityEngine;

namespace peltavik
{
    [System.Serializable]
    public struct Button
    {
        public string Name;
        public string Id;
        public Vector2 Center;
        public Rect PositionRect;
        
        public static Button FromTransform(RectTransform Transform, string Name = null, string ID = "")
        {
            float ScreenWidth, ScreenHeight;
            Rect ScreenRect = UIUtils.GetScreenSpaceRect(Transform, out ScreenWidth, out ScreenHeight);
            Button BtnInfo;
            // Only null falls back to the transform's name; an empty string is kept as given.
            BtnInfo.Name = Name == null ? Transform.name : Name;
            BtnInfo.Id = ID;
            // The centre is divided by the screen size from GetScreenSpaceRect, e.g. a centre at
            // (540, 960) on a 1080 by 1920 screen gives (0.5, 0.5).
            BtnInfo.Center = new Vector2(ScreenRect.center.x / ScreenWidth, ScreenRect.center.y / ScreenHeight);
            BtnInfo.PositionRect = ScreenRect;
            return BtnInfo;
        }
    }

    [System.Serializable]
    public struct TextBox
    {
        public string Name;
        public string Id;
        public Rect PositionRect;

        public static TextBox FromTransform(RectTransform Transform, string Name = null, string ID = "")
        {
            float ScreenWidth, ScreenHeight;
            Rect ScreenRect = UIUtils.GetScreenSpaceRect(Transform, out ScreenWidth, out ScreenHeight);
            return new TextBox()
            {
                Name = Name == null ? Transform.name : Name,
                Id = ID,
                PositionRect = ScreenRect
            };
        }
    }

    public abstract class GenericUIList<T>
    {
        public GenericUIList<T> AddItem(T Item)
        {
            return this;
        }
    }

    public abstract class ScreenInfo
    {
        public void AddScreen(string Name, bool IsCompleted) { }
        public GenericUIList<Button> AddButtonList(string Name, int Count) { return null; }
        public void AddButton(Button Btn) { }
        public GenericUIList<TextBox> AddTextBoxList(string Name, int Count) { return null; }
        public void AddTextBox(TextBox TxtBox) { }
        public void MarkAsFailed(string FailReason) { }
        internal bool IsMarkedAsFailure() { return false; }
        internal string GetFailureReason() { return string.Empty; }
    }
}
