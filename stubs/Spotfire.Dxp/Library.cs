// Stand-in for the analytics host's library: an in-memory tree of folders and data functions under
// "/" (a path with or without a trailing slash names the same item).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Spotfire.Dxp.Framework.Library
{
    public enum LibraryItemType
    {
        Folder,
        DataFunction
    }

    public enum LibraryItemRetrievalOption
    {
        IncludePath,
        IncludeProperties
    }

    public class LibraryItemMetadataSettings
    {
    }

    public class LibraryItemProperties
    {
        public List<string> Keywords { get; } = new List<string>();
    }

    public class LibraryItem
    {
        internal readonly List<LibraryItem> Children = new List<LibraryItem>();

        internal LibraryItem(LibraryManager p_manager, LibraryItem p_parent, string p_title, LibraryItemType p_type)
        {
            Manager = p_manager;
            Parent = p_parent;
            Title = p_title;
            ItemType = p_type;
        }

        public Guid Id { get; } = Guid.NewGuid();
        public string Title { get; }
        public LibraryItemType ItemType { get; }
        public LibraryItem Parent { get; }
        public LibraryItemProperties Properties { get; } = new LibraryItemProperties();

        public string Path
        {
            get { return Parent == null ? "/" : Parent.Path.TrimEnd('/') + "/" + Title; }
        }

        internal LibraryManager Manager { get; }

        /// <summary>
        /// The saved definition of a data function.
        /// </summary>
        internal object Content { get; set; }
    }

    public class LibraryManager
    {
        private readonly LibraryItem _root;

        public LibraryManager()
        {
            _root = new LibraryItem(this, null, string.Empty, LibraryItemType.Folder);
        }

        /// <summary>
        /// The retrieval options are ignored in this stub, so an item always comes back with its
        /// path and properties filled. The host uses these options to choose which of them it
        /// fetches.
        /// </summary>
        public bool TryGetItem(string p_path, LibraryItemType p_type, out LibraryItem p_item, params LibraryItemRetrievalOption[] p_options)
        {
            lock (_root)
            {
                p_item = _root;
                foreach (string title in (p_path ?? string.Empty).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    p_item = p_item.Children.FirstOrDefault(p_child => p_child.Title == title);
                    if (p_item == null)
                    {
                        return false;
                    }
                }
                if (p_item.ItemType != p_type || p_path == null || !p_path.StartsWith("/"))
                {
                    p_item = null;
                }
                return p_item != null;
            }
        }

        public bool TryGetItem(Guid p_id, out LibraryItem p_item, params LibraryItemRetrievalOption[] p_options)
        {
            lock (_root)
            {
                p_item = All(_root).FirstOrDefault(p_candidate => p_candidate.Id == p_id);
                return p_item != null;
            }
        }

        /// <summary>
        /// Answers "type:folder parent_id::{id}" and "type:datafunction parent_id::{id}".
        /// </summary>
        public IList<LibraryItem> Search(string p_query, params LibraryItemRetrievalOption[] p_options)
        {
            // Only these two query forms are understood here, and any other query throws. The
            // host's library search accepts its whole search language.
            Match match = Regex.Match(p_query, @"^type:(?<type>folder|datafunction) parent_id::(?<id>[0-9a-fA-F-]+)$");
            if (!match.Success)
            {
                throw new ArgumentException("Unsupported library search: " + p_query);
            }
            LibraryItemType type = match.Groups["type"].Value == "folder" ? LibraryItemType.Folder : LibraryItemType.DataFunction;
            LibraryItem parent;
            lock (_root)
            {
                return TryGetItem(Guid.Parse(match.Groups["id"].Value), out parent)
                    ? parent.Children.Where(p_child => p_child.ItemType == type).OrderBy(p_child => p_child.Title).ToList()
                    : new List<LibraryItem>();
            }
        }

        public LibraryItem CreateFolder(LibraryItem p_parent, string p_title, LibraryItemMetadataSettings p_settings)
        {
            lock (_root)
            {
                if (p_parent.Children.Any(p_child => p_child.Title == p_title))
                {
                    throw new InvalidOperationException(p_parent.Path + " already holds " + p_title);
                }
                var folder = new LibraryItem(this, p_parent, p_title, LibraryItemType.Folder);
                p_parent.Children.Add(folder);
                return folder;
            }
        }

        public void Delete(LibraryItem p_item)
        {
            lock (_root)
            {
                p_item.Parent?.Children.Remove(p_item);
            }
        }

        /// <summary>
        /// Stores a data function in a folder, replacing an item of the same title and type.
        /// </summary>
        internal LibraryItem Save(LibraryItem p_folder, string p_title, IEnumerable<string> p_keywords, object p_content)
        {
            lock (_root)
            {
                p_folder.Children.RemoveAll(p_child => p_child.Title == p_title && p_child.ItemType == LibraryItemType.DataFunction);
                var item = new LibraryItem(this, p_folder, p_title, LibraryItemType.DataFunction) { Content = p_content };
                item.Properties.Keywords.AddRange(p_keywords);
                p_folder.Children.Add(item);
                return item;
            }
        }

        private static IEnumerable<LibraryItem> All(LibraryItem p_item)
        {
            return new[] { p_item }.Concat(p_item.Children.SelectMany(All));
        }
    }
}
