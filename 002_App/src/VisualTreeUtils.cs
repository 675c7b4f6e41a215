/*
 * Provides WPF tree helpers. The ancestor searches walk visual parents upward, and the descendant
 * searches recurse depth-first through logical or visual children, yielding lazily. Extension
 * methods clear or refresh adorners, remove menu items along with redundant separators, and
 * extract a font family name.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

public static class VisualTreeUtils
{
	public static T FindAncestor<T>(DependencyObject element) where T : DependencyObject
	{
		if (element == null)
		{
			return default(T);
		}
		// The walk starts at the parent, so the element itself is never returned, even if it is a
		// T.
		for (DependencyObject parent = VisualTreeHelper.GetParent(element); parent != null; parent = VisualTreeHelper.GetParent(parent))
		{
			T ancestor = parent as T;
			if (ancestor != null)
			{
				return ancestor;
			}
		}
		return default(T);
	}

	public static K FindAncestorAs<T, K>(DependencyObject element) where T : DependencyObject where K : class
	{
		if (element == null)
		{
			return default(K);
		}
		for (DependencyObject parent = VisualTreeHelper.GetParent(element); parent != null; parent = VisualTreeHelper.GetParent(parent))
		{
			T ancestor = parent as T;
			if (ancestor != null)
			{
				// An ancestor of type T that does not cast to K is skipped, and the search
				// continues upward.
				K result = ancestor as K;
				if (result != null)
				{
					return result;
				}
			}
		}
		return default(K);
	}

	public static IEnumerable<T> FindLogicalDescendants<T>(DependencyObject root) where T : class
	{
		if (root == null)
		{
			yield break;
		}
		foreach (object child in LogicalTreeHelper.GetChildren(root))
		{
			// Logical children can be plain objects such as strings, which have no children to
			// search.
			DependencyObject childObject = child as DependencyObject;
			if (childObject == null)
			{
				continue;
			}
			T match = childObject as T;
			if (match != null)
			{
				yield return match;
			}
			// Each match is yielded before its own descendants, giving pre-order results.
			foreach (T descendant in FindLogicalDescendants<T>(childObject))
			{
				yield return descendant;
			}
		}
	}

	public static IEnumerable<T> FindVisualDescendants<T>(DependencyObject root) where T : class
	{
		if (root == null)
		{
			yield break;
		}
		int childrenCount = VisualTreeHelper.GetChildrenCount(root);
		for (int index = 0; index < childrenCount; index++)
		{
			DependencyObject child = VisualTreeHelper.GetChild(root, index);
			T match = child as T;
			if (match != null)
			{
				yield return match;
			}
			foreach (T descendant in FindVisualDescendants<T>(child))
			{
				yield return descendant;
			}
		}
	}

	public static void RemoveAdorners(this AdornerLayer adornerLayer, UIElement element)
	{
		if (adornerLayer == null)
		{
			throw new ArgumentNullException(StringResolver.GetString(1913271259));
		}
		if (element == null)
		{
			return;
		}
		Adorner[] adorners = adornerLayer.GetAdorners(element);
		if (adorners != null)
		{
			foreach (Adorner adorner in adorners)
			{
				adornerLayer.Remove(adorner);
			}
		}
	}

	public static void UpdateAdornerLayer(this UIElement element)
	{
		if (element == null)
		{
			throw new ArgumentNullException(StringResolver.GetString(1913271264));
		}
		// The lookup returns null when no ancestor provides an adorner layer, and nothing is
		// updated then.
		AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(element);
		if (adornerLayer != null)
		{
			adornerLayer.Update();
		}
	}

	public static void RemoveItemsAndRedundantSeparators<T>(this ItemCollection items, IEnumerable<T> itemsToRemove) where T : Control
	{
		if (items == null)
		{
			return;
		}
		if (itemsToRemove != null)
		{
			foreach (T item in itemsToRemove)
			{
				items.Remove(item);
			}
		}
		// A separator is removed if it is last or followed by another separator; i-- rechecks the
		// shifted slot. For example, [A, Sep, Sep, B, Sep] becomes [A, Sep, B]. A leading
		// separator is kept.
		for (int i = 0; i < items.Count; i++)
		{
			if (items[i] is Separator && (i == items.Count - 1 || items[i + 1] is Separator))
			{
				items.RemoveAt(i--);
			}
		}
	}

	public static string GetFontFamilyName(this FontFamily fontFamily)
	{
		// For a source such as "./fonts/#Family Name", this returns "Family Name"; a source
		// without '#' is returned whole.
		string[] parts = fontFamily.Source.Split(new char[1] { '#' });
		return parts[parts.Length - 1];
	}
}
