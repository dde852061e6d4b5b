/*
 * Holds four text fields for one memory slot with value semantics: Clone copies each field into a
 * new instance, and Equals and GetHashCode both use the same four fields.
 */
using System;

namespace MB.CPNT.Internal.LED
{
    public class DramDimmInfo : IEquatable<DramDimmInfo>, ICloneable
    {
        /// <summary>
        /// Each text field starts as an empty string instead of null, so two newly built slots
        /// compare equal.
        /// </summary>
        public DramDimmInfo()
        {
            this.BankLabel = string.Empty;
            this.DeviceLocator = string.Empty;
            this.SMBIOSMemoryType = string.Empty;
            this.Tag = string.Empty;
        }

        public string BankLabel { get; set; }
        public string DeviceLocator { get; set; }
        public string SMBIOSMemoryType { get; set; }
        public string Tag { get; set; }

        /// <summary>
        /// Strings are immutable, so copying the references is enough: later changes to the clone
        /// never reach the source.
        /// </summary>
        public object Clone()
        {
            DramDimmInfo clone = new DramDimmInfo
            {
                BankLabel = this.BankLabel,
                DeviceLocator = this.DeviceLocator,
                SMBIOSMemoryType = this.SMBIOSMemoryType,
                Tag = this.Tag
            };

            return clone;
        }

        /// <summary>
        /// Compares the fields in a fixed order and stops at the first mismatch. The string
        /// comparison is case-sensitive, so "A" and "a" differ.
        /// </summary>
        public bool Equals(DramDimmInfo other)
        {
            bool result = false;

            if (this.BankLabel != other.BankLabel)
            {
                return result;
            }

            if (this.DeviceLocator != other.DeviceLocator)
            {
                return result;
            }

            if (this.SMBIOSMemoryType != other.SMBIOSMemoryType)
            {
                return result;
            }

            if (this.Tag != other.Tag)
            {
                return result;
            }

            result = true;
            return result;
        }

        /// <summary>
        /// Built from the four fields that Equals compares, so equal slots hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return HashCode.Combine(this.BankLabel, this.DeviceLocator, this.SMBIOSMemoryType, this.Tag);
        }
    }
}
