/*
 * Holds one URL's decoded texture, a centred square crop and a sprite for each, filling them on
 * first request and reusing them until Free. Raw bytes come from the ICacheProvider chosen by
 * ImageCache; RecieveBinaryData decodes them once and builds the full sprite, while the square
 * texture and sprite are cut from the full texture on demand. Callbacks run through
 * Helpers.Dispatch when bytes arrive, or directly when the result is already held.
 */
using System;
using Drarorel.ClientSDK.Core;
using Drarorel.Diagnostics;
using Drarorel.SDK.Utilities;
using UnityEngine;

namespace Drarorel.ClientSDK.Cache.Internal
{
    internal class ImageContainer
    {
        private const string TAG = "ImageContainer";

        private Texture2D texture;
        /// <summary>
        /// Pixel size of the decoded image; it stays 0 by 0 until a load succeeds.
        /// </summary>
        private Size originalSize;
        private Texture2D squaredTexture;

        private Sprite sprite;
        private Sprite squaredSprite;
        private ICacheProvider cacheProvider;
        private readonly string url;

        public ImageContainer(string url, ICacheProvider cacheProvider)
        {
            this.cacheProvider = cacheProvider;
            this.url = url;
        }

        public void Remove()
        {
            this.cacheProvider.Remove(this.url);
        }

        public void GetTexture(Action<Texture2D> onDone, bool mipmaps = false)
        {
            // Each call made before a texture exists asks the provider again; RecieveBinaryData
            // keeps only the first decoded texture.
            if (this.texture != null)
            {
                onDone(this.texture);
                return;
            }

            this.cacheProvider.Load(this.url, data => this.RecieveBinaryData(data, mipmaps, onDone));
        }

        public Texture2D GetTexture(bool mipmaps = false)
        {
            if (this.texture != null)
            {
                return this.texture;
            }

            Texture2D loadedTex = null;
            var loaded = false;
            this.GetTexture(tex =>
            {
                loadedTex = tex;
                loaded = true;
            }, mipmaps);

            // Blocks the caller, checking every 5 ms, until the callback has set loaded.
            while (!loaded)
            {
                System.Threading.Thread.Sleep(5);
            }

            return loadedTex;
        }

        public void GetTextureSquared(Action<Texture2D> onDone, bool mipmaps = false)
        {
            if (this.squaredTexture != null)
            {
                onDone.Invoke(this.squaredTexture);
                return;
            }

            // The full texture is loaded with mipmaps off; the mipmaps argument only reaches the
            // square copy.
            this.GetTexture(tex =>
            {
                // created in parallel thread during GetTexture, but not finished yet
                if (this.squaredTexture == null)
                {
                    // After a failed load originalSize is still 0 by 0, so CreateSquaredTexture
                    // takes its square branch and onDone receives null.
                    this.CreateSquaredTexture(mipmaps);
                }

                onDone.Invoke(this.squaredTexture);
            });
        }

        public void GetSprite(Action<Sprite> onDone, bool mipmaps, bool squared)
        {
            // Sprites are built together with their textures, so each path waits for the texture
            // and then reads the sprite field.
            if (squared)
            {
                if (this.squaredSprite == null)
                {
                    this.GetTextureSquared(tex => onDone.Invoke(this.squaredSprite), mipmaps);
                }
                else
                {
                    onDone.Invoke(this.squaredSprite);
                }
            }
            else
            {
                if (this.sprite == null)
                {
                    this.GetTexture(tex => onDone.Invoke(this.sprite), mipmaps);
                }
                else
                {
                    onDone.Invoke(this.sprite);
                }
            }
        }

        public bool Free()
        {
            try
            {
                // Stops any pending load for this URL before the textures are destroyed.
                this.cacheProvider.Stop(this.url);

                if (this.texture != null)
                {
                    GameObject.DestroyImmediate(this.texture);
                }
                this.texture = null;

                // For a square image this is the same object as texture; after the first
                // DestroyImmediate Unity's null check is false, so it is not destroyed twice.
                if (this.squaredTexture != null)
                {
                    GameObject.DestroyImmediate(this.squaredTexture);
                }
                this.squaredTexture = null;
                this.squaredSprite = null;
                this.sprite = null;
            }
            catch (Exception e)
            {
                Logger.WriteDebug(TAG, "Can't unload texture: \n" + e);
                return false;
            }
            return true;
        }

        private void CreateSquaredTexture(bool mipmaps)
        {
            // An already square image shares the full texture and sprite instead of being copied.
            if (this.originalSize.width == this.originalSize.height)
            {
                this.squaredTexture = this.texture;
                this.squaredSprite = this.sprite;
                return;
            }

            int size, left, bottom, of1, of2;
            // Example: 300 by 200 gives size 200, of1 100, left 50 and bottom 0, keeping the
            // middle 200 columns; 200 by 300 gives bottom 50, keeping rows 50 to 249.
            if (this.originalSize.width > this.originalSize.height)
            {
                size = this.originalSize.height;
                of1 = this.originalSize.width - size;
                left = of1 / 2;
                bottom = 0;
            }
            else
            {
                size = this.originalSize.width;
                of2 = this.originalSize.height - size;
                left = 0;
                bottom = of2 / 2;
            }

            var rawData = this.texture.GetPixels32();
            var croppedData = ImageHelpers.CropData(rawData, this.texture.width, this.texture.height, left, bottom, size, size);

            this.squaredTexture = ImageHelpers.PadAndLoadData(croppedData, size, size, this.texture.format, mipmaps);
            // The pivot sits at the centre of the square sprite.
            this.squaredSprite = Sprite.Create(this.squaredTexture, new Rect(0, 0, size, size), new Vector2(0.5f, 0.5f));
        }

        private void RecieveBinaryData(byte[] data, bool mipmaps, Action<Texture2D> onDone)
        {
            if (data != null)
            {
                // Decodes only once; a later arrival of bytes reuses the first texture.
                if (this.texture == null)
                {
                    // LoadImage replaces the 2 by 2 placeholder size with the image's own size.
                    this.texture = new Texture2D(2, 2);
                    this.texture.name = this.url;
                    this.texture.LoadImage(data);
                    this.originalSize = new Size() { width = this.texture.width, height = this.texture.height };
                    this.sprite = ImageHelpers.CreateSpriteFromTexture(this.texture, true, mipmaps);
                }
                Helpers.Dispatch(onDone, this.texture);
            }
            else
            {
                // Null bytes mean the load failed, and callers get a null texture.
                Logger.WriteError(TAG, "Loading from binary cache failed for: " + this.url);
                Helpers.Dispatch<Texture2D>(onDone, null);
            }
        }

        private struct Size
        {
            public int width;
            public int height;
        }
    }
}
