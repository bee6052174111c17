/*
 * Orders WebObject items by description length first and then by String.Compare, so "AB" sorts
 * before "ABC" and texts of equal length fall back to String.Compare.
 */
using System;
using System.Collections.Generic;
using WelveRex.Mobile.Fensatro.Models;

namespace WelveRex.Mobile.Fensatro.Comparers
{
    public class DescriptionSortComparer : IComparer<WebObject>
    {
        public int Compare(WebObject x, WebObject y)
        {
            // Only when x is exactly WebObject are the descriptions compared; if x is of a derived
            // type, the result is 0 whatever y is.
            if (x.GetType() == typeof(WebObject))
            {
                var description1 = x.Description;
                var description2 = y.Description;

                if (description1.Length > description2.Length)
                    return 1;

                if (description1.Length < description2.Length)
                    return -1;

                if (String.Compare(description1, description2) == -1)
                    return -1;

                if (String.Compare(description1, description2) == 1)
                    return 1;
            }
            return 0;
        }
    }
}
