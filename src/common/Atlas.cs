using System;
using UnityEngine;
using UnityEngine.UI;

namespace common
{
    /// <summary>
    /// Sprites by name from Resources; size fits the sprite's longer side to that many pixels.
    /// isBadWork checks text against the words in Resources "BadWords" (one a line) and shows the
    /// tip itself.
    /// </summary>
    public static class Atlas
    {
        // Unity's default pixels per unit, so a renderer scaled by 100 shows the sprite in pixels.
        private const float PIXELS_PER_UNIT = 100f;

        private static string[] badWords = null;

        public static void setName(this Image img, string name)
        {
            img.sprite = sprite(name);
        }

        public static void setName(this Image img, string name, float size)
        {
            img.sprite = sprite(name);
            Rect rect = img.sprite.rect;
            float k = size / Mathf.Max(rect.width, rect.height);
            img.GetComponent<RectTransform>().sizeDelta = new Vector2(rect.width * k, rect.height * k);
        }

        public static void setName(this SpriteRenderer sr, string name)
        {
            sr.sprite = sprite(name);
        }

        public static void setName(this SpriteRenderer sr, string name, float size)
        {
            sr.sprite = sprite(name);
            Rect rect = sr.sprite.rect;
            float k = size / Mathf.Max(rect.width, rect.height) * PIXELS_PER_UNIT;
            sr.transform.localScale = new Vector3(k, k, 1f);
        }

        private static Sprite sprite(string name)
        {
            return Resources.Load<Sprite>(name);
        }

        /// <summary>
        /// True (and a tip) when the text holds a listed word, case ignored.
        /// </summary>
        public static bool isBadWork(string text)
        {
            if (badWords == null)
            {
                TextAsset asset = Resources.Load<TextAsset>("BadWords");
                badWords = asset == null ? new string[0] : Array.ConvertAll(asset.text.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries), w => w.Trim());
            }
            string lower = text.ToLower();
            for (int i = 0; i < badWords.Length; i++)
            {
                if (lower.Contains(badWords[i].ToLower()))
                {
                    UIDialog.instance.tips("您输入的内容包含不文明用语。");
                    return true;
                }
            }
            return false;
        }
    }
}
