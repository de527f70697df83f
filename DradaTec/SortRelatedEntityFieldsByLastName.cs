/*
 * Orders RelatedEntityFields by Last, then by First when the last names compare equal, using
 * culture-sensitive String.Compare. The object overload casts, so other types throw
 * InvalidCastException.
 */
using System;
using System.Collections;
using DradeRo;

namespace DradaTec
{
    [Serializable]
    class SortRelatedEntityFieldsByLastName : IComparer
    {
        public int Compare(Object x, Object y)
        {
            return Compare((DradeRo.RelatedEntityFields)x, (DradeRo.RelatedEntityFields)y);
        }

        public static int Compare(DradeRo.RelatedEntityFields lhs, DradeRo.RelatedEntityFields rhs)
        {
            int temp = String.Compare(lhs.Last, rhs.Last);
            if (temp == 0)
            {
                temp = String.Compare(lhs.First, rhs.First);
            }
            return temp;
        }
    }
}
