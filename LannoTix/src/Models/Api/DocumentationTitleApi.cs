/*
 * Models a tree of documentation titles. Node<T> wraps any INode with parent and child links, and
 * in this file DocumentationTitleApi, which holds its articles, is the INode. FlatenTree turns a
 * tree into a depth-first list, with siblings ordered by Order, and writes each item's depth into
 * its Level as it goes.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace LannoTix.Models.Api
{
    public class Node<T> where T: class, INode
    {
        [JsonProperty(PropertyName = "a")]
        public T Source { get; set; }
        [JsonProperty(PropertyName = "b")]
        public Node<T> Parent { get; set; }
        [JsonProperty(PropertyName = "c")]
        public IList<Node<T>> Children { get; set; }

        /// <summary>
        /// This static recursive step sorts sibling nodes by Order. For each node it adds the
        /// Source at the given level, then its children at level + 1, so every parent comes before
        /// its descendants. Example: roots A (Order 2) and B (Order 1), where B has child C, give B
        /// at 0, C at 1, then A at 0.
        /// </summary>
        public static List<T> FlatenTree<T>(IEnumerable<Node<T>> items, int level) where T : class, INode
        {
            List<T> list = new List<T>();

            foreach (var source in items.OrderBy(x => x.Source.Order))
            {
                // Level is written onto the Source object itself, so flattening changes the items
                // it returns.
                source.Source.Level = level;
                list.Add(source.Source);
                int newLevel = level + 1;
                if (source.Children?.Any() == true)
                {
                    List<T> newItems = FlatenTree(source.Children, newLevel);
                    list.AddRange(newItems);
                }
            }
            return list;
        }

        /// <summary>
        /// This instance entry point puts this node's Source first at the given level (0 by
        /// default), then adds its children through the static overload. A null or empty Children
        /// yields a one-item list.
        /// </summary>
        public List<T> FlatenTree(int level = 0)
        {
            List<T> list = new List<T>();

            Source.Level = level;
            list.Add(Source);
            int newLevel = level + 1;
            if (Children?.Any() == true)
            {
                List<T> newItems = FlatenTree(Children, newLevel);
                list.AddRange(newItems);
            }
            return list;
        }
    }

    public class DocumentationTitleApi : INode
    {
        [JsonProperty(PropertyName = "a")]
        public int Id { get; set; }
        [JsonProperty(PropertyName = "b")]
        public string Title { get; set; }
        [JsonProperty(PropertyName = "c")]
        public int Order { get; set; }
        [JsonProperty(PropertyName = "d")]
        public int? ParentId { get; set; }
        [JsonProperty(PropertyName = "e")]
        public int Level { get; set; }
        [JsonProperty(PropertyName = "f")]
        public List<DocumentationArticleApi> Articles { get; set; }
    }

    public class DocumentationArticleApi
    {
        [JsonProperty(PropertyName = "a")]
        public string Title { get; set; }
        [JsonProperty(PropertyName = "b")]
        public string ShortDescription { get; set; }
        [JsonProperty(PropertyName = "c")]
        public string Url { get; set; }
        [JsonProperty(PropertyName = "d")]
        public int? SectionId { get; set; }
        [JsonProperty(PropertyName = "e")]
        public int Duration { get; set; }
        [JsonProperty(PropertyName = "f")]
        public int Order { get; set; }
    }
}
