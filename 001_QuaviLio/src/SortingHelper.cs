/*
 * Adds extension methods that sort lists and arrays of ISortable in place by a chosen key. Both
 * overloads route every comparison through compare, and for descending order they swap its
 * arguments. That swap reverses the tie-breaks too. SortType.None leaves the order untouched.
 * compare breaks weight ties by display name, then breaks name ties by unique ID.
 */
using System.Collections.Generic;

public static class SortingHelper
{
    public static void sort<T>(this List<T> source, SortType sort_type, bool ascending = true) where T : ISortable
    {
        if (sort_type == SortType.None)
        {
            return;
        }

        if (ascending)
        {
            source.Sort((T x, T y) =>
                        {
                            return compare(x, y, sort_type);
                        });
        }
        else
        {
            source.Sort((T x, T y) =>
                        {
                            return compare(y, x, sort_type);
                        });
        }
    }

    //-------------------------------------------------------------------------
    public static void sort<T>(this T[] source, SortType sort_type, bool ascending = true) where T : ISortable
    {
        if (sort_type == SortType.None)
        {
            return;
        }

        if (ascending)
        {
            System.Array.Sort(source, (T x, T y) =>
                              {
                                  return compare(x, y, sort_type);
                              });
        }
        else
        {
            System.Array.Sort(source, (T x, T y) =>
                              {
                                  return compare(y, x, sort_type);
                              });
        }
    }

    //-------------------------------------------------------------------------
    // Internal
    //-------------------------------------------------------------------------
    public static int compare(ISortable a, ISortable b, SortType sort_type)
    {
        // Items that are Equal return 0 before any key is read.
        if (a.Equals(b))
        {
            return 0;
        }

        int compare_result = 0;
        if (sort_type == SortType.Weight)
        {
            compare_result = a.SortWeight.CompareTo(b.SortWeight);

            if (compare_result == 0)
            {
                // Example: with equal weights of 3, names "A" and "B" decide the order.
                return compare(a: a, b: b, sort_type: SortType.DisplayName);
            }
        }
        else if (sort_type == SortType.DisplayName &&
                 a.DisplayName != null && b.DisplayName != null)
        {
            compare_result = a.DisplayName.CompareTo(b.DisplayName);

            if (compare_result == 0)
            {
                return compare(a: a, b: b, sort_type: SortType.UniqueID);
            }
        }
        else if (sort_type == SortType.UniqueID &&
                 a.UniqueID != null && b.UniqueID != null)
        {
            // UniqueID is the last tie-break, so items with equal IDs compare as 0.
            compare_result = a.UniqueID.CompareTo(b.UniqueID);
        }

        return compare_result;
    }
}
