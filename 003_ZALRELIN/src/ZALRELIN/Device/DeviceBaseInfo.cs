/*
 * Holds a device's descriptive details together with the node it was found through, and composes a
 * display name from them unless one has been assigned.
 */
namespace ZALRELIN.Device
{
    public class DeviceBaseInfo
    {
        /// <summary>
        /// May be null; Id and SerialNumber then return empty strings.
        /// </summary>
        private IDeviceNodeInfo usbInfo;
        private string displayName;

        public DeviceBaseInfo(IDeviceNodeInfo usbInfo, string alias, string manufacturer,
            string brand, string model, MobilePlatformID osplatform, string smallIcon, string largeIcon, bool isUnknown)
        {
            this.usbInfo = usbInfo;
            this.Alias = alias;
            this.Manufacturer = manufacturer;
            // An empty brand falls back to the manufacturer, which also covers the empty brand
            // that the shorter constructor passes.
            if (string.IsNullOrEmpty(brand))
            {
                brand = manufacturer;
            }
            this.Brand = brand;
            this.Model = model;
            this.OSPlatform = osplatform;
            this.SmallIcon = smallIcon;
            this.LargeIcon = largeIcon;
            this.IsUnknown = isUnknown;
        }

        public DeviceBaseInfo(IDeviceNodeInfo usbInfo, string alias, string manufacturer,
            string model, MobilePlatformID osplatform, string smallIcon, string largeIcon, bool isUnknown)
            : this(usbInfo, alias, manufacturer, string.Empty, model, osplatform, smallIcon, largeIcon, isUnknown)
        {
        }

        public IDeviceNodeInfo USBInfo
        {
            get
            {
                return this.usbInfo;
            }
        }

        public string Id
        {
            get
            {
                return this.usbInfo == null ? string.Empty : this.usbInfo.Id;
            }
        }

        public string SerialNumber
        {
            get
            {
                return this.usbInfo == null ? string.Empty : this.usbInfo.SerialNumber;
            }
        }

        public string DisplayName
        {
            get
            {
                // An assigned display name wins; otherwise the name is composed again on each
                // read.
                string displayName = this.displayName;
                if (!string.IsNullOrEmpty(displayName))
                {
                    return displayName;
                }
                
                // Brand "A", model "M1" and alias "Home" give "A M1(Home)"; with neither brand nor
                // manufacturer the result is just the model, and no space comes before the
                // parenthesis.
                if (!string.IsNullOrEmpty(Brand))
                {
                    displayName = Brand + " " + Model;
                }
                else if (!string.IsNullOrEmpty(Manufacturer))
                {
                    displayName = Manufacturer + " " + Model;
                }
                else
                {
                    displayName = Model;
                }

                if (!string.IsNullOrEmpty(Alias))
                {
                    displayName = displayName + "(" + Alias + ")";
                }

                return displayName;
            }
            // Assigning null or empty brings back the composed name.
            set
            {
                this.displayName = value;
            }
        }

        public string Alias { get; set; }

        public string Brand { get; set; }

        public string Manufacturer { get; set; }

        public string Model { get; set; }

        /// <summary>
        /// These four are set only by the constructor, unlike the name parts above.
        /// </summary>
        public MobilePlatformID OSPlatform { get; private set; }

        public string SmallIcon { get; private set; }

        public string LargeIcon { get; private set; }

        public bool IsUnknown { get; private set; }

        public override string ToString()
        {
            return this.DisplayName;
        }
    }
}
