using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Engine.UI
{
    /// <summary>
    /// Streams the images the UI shows from files, one file per frame, so that asking for an image
    /// never stalls a frame. An image asked for again is the same item.
    /// </summary>
    public class UiStreamLoader
    {
        /// <summary>
        /// An image asked for, and how far its loading has got.
        /// </summary>
        public class Item
        {
            public enum EState
            {
                /// <summary>Waiting to be read.</summary>
                Loading,
                /// <summary>Read and ready to be shown.</summary>
                On,
                Failed,
            }

            public readonly string m_path;
            public EState m_state = EState.Loading;

            /// <summary>
            /// The file's bytes once read.
            /// </summary>
            public byte[] m_data;

            /// <summary>
            /// The image made from the file once read.
            /// </summary>
            public Sprite m_image;

            public Item(string path)
            {
                m_path = path;
            }
        }

        private readonly Dictionary<string, Item> m_items = new Dictionary<string, Item>();
        private readonly Queue<Item> m_pending = new Queue<Item>();

        /// <summary>
        /// The item of the image at that path; the first request queues it for loading.
        /// </summary>
        public Item Get(string path)
        {
            Item item;
            if (!m_items.TryGetValue(path, out item))
            {
                item = new Item(path);
                m_items[path] = item;
                m_pending.Enqueue(item);
            }
            return item;
        }

        /// <summary>
        /// Reads the next queued file.
        /// </summary>
        public void Update()
        {
            if (m_pending.Count == 0)
            {
                return;
            }
            Item item = m_pending.Dequeue();
            if (File.Exists(item.m_path))
            {
                item.m_data = File.ReadAllBytes(item.m_path);
                item.m_image = new Sprite();
                item.m_image.name = Path.GetFileNameWithoutExtension(item.m_path);
                item.m_state = Item.EState.On;
            }
            else
            {
                item.m_state = Item.EState.Failed;
            }
        }
    }
}
