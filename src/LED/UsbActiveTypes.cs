/*
 * Holds a USB lighting action: an action index plus an ordered list of UsbDevice entries, each
 * with an index, a vendor value and a sync flag. Clone builds a new list and fills it through
 * UsbDevice.Clone, so the copy shares no device objects with the source. Equals compares the
 * action index, the list length and then the devices pair by pair through UsbDevice.Equals.
 */
using Gigabyte.ULightingEffects.Devices;
using System;
using System.Collections.Generic;

namespace MB.CPNT.Internal.LED
{
    [Serializable]
    public class UsbActiveTypes : IEquatable<UsbActiveTypes>
    {
        public int ActionIndex { get; set; }
        /// <summary>
        /// The setter accepts any list, but Clone and Equals read Count and the elements directly,
        /// so the list must be non-null and hold no null entries.
        /// </summary>
        public List<UsbDevice> lstUsbDevices { get; set; }
        public UsbActiveTypes()
        {
            ActionIndex = 0;
            lstUsbDevices = new List<UsbDevice>();
        }
        /// <summary>
        /// Returns object, so callers cast the result to UsbActiveTypes; since every device is
        /// cloned and holds only value-typed properties, editing the copy leaves the source
        /// unchanged.
        /// </summary>
        public virtual object Clone()
        {
            UsbActiveTypes newData = new UsbActiveTypes();

            newData.ActionIndex = this.ActionIndex;

            foreach (UsbDevice Item in this.lstUsbDevices)
            {
                newData.lstUsbDevices.Add((UsbDevice)Item.Clone());
            }

            return newData;
        }

        /// <summary>
        /// Two lists holding the same devices in a different order are unequal. The exact GetType
        /// test below means a subclass instance never equals a plain UsbActiveTypes with the same
        /// data.
        /// </summary>
        public bool Equals(UsbActiveTypes other)
        {
            bool IsSame = false;

            // 
            // If parameter is null return false.
            // 
            if (other == null)
            {
                return IsSame;
            }

            //
            // Optimization for a common success case.
            // 
            if (ReferenceEquals(this, other))
            {
                IsSame = true;
                return IsSame;
            }

            // 
            // If run-time types are not exactly the same, return false.
            // 
            if (this.GetType() != other.GetType())
            {
                return IsSame;
            }
            else
            {
                // Devices are compared by position, as the list is kept.
                if (this.ActionIndex != other.ActionIndex || this.lstUsbDevices.Count != other.lstUsbDevices.Count)
                {
                    return IsSame;
                }

                for (int i = 0; i < this.lstUsbDevices.Count; i++)
                {
                    // Binds to the UsbDevice.Equals(UsbDevice) overload, not Object.Equals,
                    // because the argument is typed UsbDevice; a null element on this side throws
                    // NullReferenceException.
                    if (!this.lstUsbDevices[i].Equals(other.lstUsbDevices[i]))
                    {
                        return IsSame;
                    }
                }

                IsSame = true;
                return IsSame;
            }
        }
    }

    public class UsbDevice
    {
        public int index { get; set; }
        public UleMiscDeviceVendor uleMiscDeviceVendor { get; set; }
        public bool bSyncFlag { get; set; }

        public UsbDevice()
        {
            this.index = 0;
            // Zero is the enum's default value, the same the property holds without this
            // assignment.
            this.uleMiscDeviceVendor = 0;
            this.bSyncFlag = false;
        }

        public virtual object Clone()
        {
            UsbDevice newData = new UsbDevice();

            newData.index = this.index;
            newData.uleMiscDeviceVendor = this.uleMiscDeviceVendor;
            newData.bSyncFlag = this.bSyncFlag;

            return newData;
        }

        /// <summary>
        /// An overload, not an override of Object.Equals, so it is chosen only where the compiler
        /// sees a UsbDevice argument; it needs all three properties to match.
        /// </summary>
        public bool Equals(UsbDevice other)
        {
            bool IsSame = false;

            // 
            // If parameter is null return false.
            // 
            if (other == null)
            {
                return IsSame;
            }

            //
            // Optimization for a common success case.
            // 
            if (ReferenceEquals(this, other))
            {
                IsSame = true;
                return IsSame;
            }

            // 
            // If run-time types are not exactly the same, return false.
            // 
            if (this.GetType() != other.GetType())
            {
                return IsSame;
            }
            else
            {
                IsSame = this.index == other.index &&
                         this.uleMiscDeviceVendor == other.uleMiscDeviceVendor &&
                         this.bSyncFlag == other.bSyncFlag;
                return IsSame;
            }
        }

    }
}
