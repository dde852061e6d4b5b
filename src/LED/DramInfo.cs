/*
 * Describes a memory product and its slots, with value semantics built on DramDimmInfo. Clone
 * copies the scalar fields and deep-copies each slot through DramDimmInfo.Clone. Equals checks the
 * scalar fields first, then compares the slot lists position by position with DramDimmInfo.Equals.
 */
using System;
using System.Collections.Generic;

namespace MB.CPNT.Internal.LED
{
    public class DramInfo : IEquatable<DramInfo>, ICloneable
    {
        public DramInfo()
        {
            this.ProductType = DramProductTypes.None;
            this.LedCount = 0;
            this.DimmCount = 0;
            // The list starts empty rather than null, so Clone can add to it and Equals can read
            // its Count right away.
            this.dramDimmInfos = new List<DramDimmInfo>();
        }

        public DramProductTypes ProductType { get; set; }
        public int LedCount { get; set; }
        public int DimmCount { get; set; }
        public List<DramDimmInfo> dramDimmInfos { get; set; }

        public object Clone()
        {
            DramInfo clone = new DramInfo
            {
                ProductType = this.ProductType,
                LedCount = this.LedCount,
                DimmCount = this.DimmCount
            };

            // If the source list is null, the clone keeps its own empty list instead of copying
            // null.
            if (this.dramDimmInfos != null)
            {
                foreach (DramDimmInfo item in this.dramDimmInfos)
                {
                    clone.dramDimmInfos.Add((DramDimmInfo)item.Clone());
                }
            }
            return clone;
        }

        public bool Equals(DramInfo other)
        {
            bool result = false;
            int count = 0;

            if (other == null)
            {
                return result;
            }

            if (ReferenceEquals(this, other))
            {
                result = true;
                return result;
            }

            // An exact type match is required, so a derived instance never equals a base one, even
            // with identical fields.
            if (this.GetType() != other.GetType())
            {
                return result;
            }

            if (this.ProductType != other.ProductType)
            {
                return result;
            }

            if (this.LedCount != other.LedCount)
            {
                return result;
            }

            if (this.DimmCount != other.DimmCount)
            {
                return result;
            }

            if (this.dramDimmInfos.Count != other.dramDimmInfos.Count)
            {
                return result;
            }

            // Order matters: slots [A, B] against [B, A] fail at i = 0, because each index is
            // compared only with the same index.
            count = this.dramDimmInfos.Count;
            for (int i = 0; i < count; i++)
            {
                result = this.dramDimmInfos[i].Equals(other.dramDimmInfos[i]);
                if (result == false)
                {
                    return result;
                }
            }

            result = true;
            return result;
        }
    }
}
