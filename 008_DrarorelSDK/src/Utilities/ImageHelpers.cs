namespace Drarorel.SDK.Utilities
{
    using System;
    using System.Collections;
    using Drarorel.Caching;
    using Drarorel.Multiplayer.Providers.Models;
    using Drarorel.Runtime;
    using UnityEngine;

    /// <summary>
    /// Turns downloaded image bytes into textures and sprites, and crops pixel data.
    /// </summary>
    public static class ImageHelpers
    {
        /// <summary>
        /// Downloads the picture at <paramref name="url"/> and hands it over as a sprite; on a
        /// failed download or undecodable data the sprite is null and success false.
        /// </summary>
        public static IEnumerator LoadPictureEnumerator(string url, Action<bool, Sprite> onDone)
        {
            WWW www = new WWW(url);
            yield return www;

            Texture2D texture = null;
            if (string.IsNullOrEmpty(www.error))
            {
                texture = new Texture2D(2, 2);
                texture.name = url;
                if (!texture.LoadImage(www.bytes))
                {
                    texture = null;
                }
            }

            onDone(texture != null, texture != null ? CreateSpriteFromTexture(texture, true, false) : null);
        }

        /// <summary>
        /// The pixels of the <paramref name="cropWidth"/> x <paramref name="cropHeight"/> rectangle
        /// whose lower left corner is (<paramref name="left"/>, <paramref name="bottom"/>), rows
        /// from the bottom up as in <see cref="Texture2D.GetPixels32"/>.
        /// </summary>
        public static Color32[] CropData(Color32[] data, int width, int height, int left, int bottom, int cropWidth, int cropHeight)
        {
            Color32[] result = new Color32[cropWidth * cropHeight];
            for (int y = 0; y < cropHeight; y++)
            {
                Array.Copy(data, (bottom + y) * width + left, result, y * cropWidth, cropWidth);
            }
            return result;
        }

        /// <summary>
        /// A new texture of the given size holding <paramref name="data"/>; pixels the data does
        /// not cover stay clear.
        /// </summary>
        public static Texture2D PadAndLoadData(Color32[] data, int width, int height, TextureFormat format, bool mipmaps)
        {
            Color32[] pixels = new Color32[width * height];
            Array.Copy(data, pixels, Math.Min(data.Length, pixels.Length));

            Texture2D texture = new Texture2D(width, height, format, mipmaps);
            texture.SetPixels32(pixels);
            texture.Apply();
            return texture;
        }

        /// <summary>
        /// A sprite over the whole texture, pivoted at its centre or at its lower left corner. A
        /// sprite over the whole texture is the same with or without mipmaps.
        /// </summary>
        public static Sprite CreateSpriteFromTexture(Texture2D texture, bool centerPivot, bool mipmaps)
        {
            Vector2 pivot = centerPivot ? new Vector2(0.5f, 0.5f) : Vector2.zero;
            return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), pivot);
        }

        /// <summary>
        /// The cached bytes of <paramref name="url"/> as the requested resource type: the bytes
        /// themselves, text, a texture or a sprite.
        /// </summary>
        public static RuntimeCompletion<T, ResourceProviderErrorTypes> Transform<T>(string url, BinaryCacheItem item) where T : class
        {
            if (item == null || item.IsNullOrEmpty)
            {
                return new RuntimeCompletion<T, ResourceProviderErrorTypes>(ResourceProviderErrorTypes.NotFound, "No data for " + url);
            }

            Type type = typeof(T);
            if (type == typeof(byte[]))
            {
                return new RuntimeCompletion<T, ResourceProviderErrorTypes>(item.Bytes as T);
            }
            if (type == typeof(string))
            {
                return new RuntimeCompletion<T, ResourceProviderErrorTypes>(System.Text.Encoding.UTF8.GetString(item.Bytes) as T);
            }
            if (type == typeof(Texture2D) || type == typeof(Sprite))
            {
                Texture2D texture = new Texture2D(2, 2);
                texture.name = url;
                if (!texture.LoadImage(item.Bytes))
                {
                    return new RuntimeCompletion<T, ResourceProviderErrorTypes>(ResourceProviderErrorTypes.Error, "Not an image: " + url);
                }
                object result = type == typeof(Sprite) ? (object)CreateSpriteFromTexture(texture, true, false) : texture;
                return new RuntimeCompletion<T, ResourceProviderErrorTypes>(result as T);
            }

            return new RuntimeCompletion<T, ResourceProviderErrorTypes>(ResourceProviderErrorTypes.UnsupportedResource, type.Name + " can't be made from " + url);
        }
    }
}
