/*
 * Searches the WPF visual tree: downward for the first descendant or all descendants matching a
 * predicate, and upward for the nearest ancestor of a given type, starting with the node itself.
 * The downward searches are depth-first and do not look inside a matching node, so matches nested
 * within another match are never returned.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace CymeNia.Wpf.Infrastructure
{
    public static class XamlTreeHelper
    {
        /// <summary>
        /// Each child is tested, then its subtree is searched, before the next sibling. The first
        /// match in that order wins.
        /// </summary>
        public static DependencyObject FindChild(DependencyObject parent, Predicate<DependencyObject> predicate)
        {
            if (parent == null)
            {
                return null;
            }

            var childrenCount = VisualTreeHelper.GetChildrenCount(parent);
            for (var i = 0; i < childrenCount; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (!predicate(child))
                {
                    var childOfChild = FindChild(child, predicate);
                    if (childOfChild != null)
                    {
                        return childOfChild;
                    }
                }
                else
                {
                    return child;
                }
            }

            return null;
        }

        /// <summary>
        /// Null is returned only for a null parent. A parent with no matches gives an empty list.
        /// </summary>
        public static IReadOnlyCollection<DependencyObject> FindChildren(DependencyObject parent, Predicate<DependencyObject> predicate)
        {
            if (parent == null)
            {
                return null;
            }

            var children = new List<DependencyObject>();
            var childrenCount = VisualTreeHelper.GetChildrenCount(parent);
            for (var i = 0; i < childrenCount; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (!predicate(child))
                {
                    // Recursion passes only non-null children, so the nested result is never null
                    // here.
                    var childs = FindChildren(child, predicate);
                    children.AddRange(childs);
                }
                else
                {
                    children.Add(child);
                }
            }

            return children;
        }

        /// <summary>
        /// The start node counts as a match. Example: called on a Window, FindParentByType of
        /// Window returns that Window.
        /// </summary>
        public static TParentType FindParentByType<TParentType>(this DependencyObject currentNode)
            where TParentType : class
        {
            if (currentNode is TParentType)
            {
                return currentNode as TParentType;
            }

            // VisualTreeHelper.GetParent throws for nodes that are not Visual or Visual3D. At the
            // root it returns null, and the method then returns null.
            var parentNode = VisualTreeHelper.GetParent(currentNode);
            if (parentNode != null)
            {
                return FindParentByType<TParentType>(parentNode);
            }

            return default(TParentType);
        }
    }
}
