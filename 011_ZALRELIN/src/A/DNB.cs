using System;
using System.Collections.Generic;
using System.IO;

using A;
using ZALRELIN.Device;

namespace A {
    /// <summary>
    /// Base class used by device connections.
    /// </summary>
    public class DNB : SUD, HHK, IDisposable {
        /// <summary>
        /// Equals and GetHashCode compare only this value, ignoring case in Equals, so two nodes
        /// with the same connection string count as one configuration.
        /// </summary>
        private string connectionString;
        private string uniqueDeviceId;
        private string uniqueKey;
        private string manufacturer;
        private string modelName;
        private string deviceName;
        private string comment;
        private string serialNumber;
        private string deviceMark;
        private string metadataUrl;
        private string[] metadataUrls;
        private string metadataFile;
        private string additionalInfo;
        private Version firmwareVersion;
        private bool lookupBySerial;
        private bool changePending;
        /// <summary>
        /// Depth of nested NHB/OHB calls. Change events are held back while it is above zero.
        /// </summary>
        private int updateCount;
        /// <summary>
        /// Set only when GY was filled from the serial-number lookup. Any later write to GY clears
        /// it.
        /// </summary>
        private bool metadataFromSerial;
        private TUD icon;
        private UUD color;
        private ITK detection;
        /// <summary>
        /// Read-only here and never assigned in this class, so a derived constructor has to set it
        /// before WX is called.
        /// </summary>
        private readonly VUK detectionQueue;
        /// <summary>
        /// Maps a model name, trimmed after CVK.Z, to the name shown by XC. Two keys share one
        /// display name.
        /// </summary>
        private static Dictionary<string, string> modelNames = new Dictionary<string, string>() {
            { NOB.I( 3798 ), NOB.I( 3819 ) },
            { NOB.I( 3830 ), NOB.I( 3889 ) },
            { NOB.I( 3904 ), NOB.I( 3889 ) },
            { NOB.I( 3961 ), NOB.I( 4000 ) },
            { NOB.I( 4013 ), NOB.I( 4052 ) }
        };

        /// <summary>
        /// Finalizes an instance of the <see cref="DNB"/> class.
        /// </summary>
        ~DNB() {
            // Runs only when Dispose was never called; false tells an override of RS to leave
            // managed objects alone, as the finalizer may already have collected them.
            RS( false );
        }

        #region Disposable

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        public void Dispose() {
            // Passes true, so RS releases managed objects too; the finalizer passes false.
            RS( true );
            // After an explicit Dispose the finalizer would only repeat the release, so it is
            // skipped.
            GC.SuppressFinalize( this );
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        /// <param name="disposing"><b>true</b> to release both managed and unmanaged resources; <b>false</b> to release only unmanaged resources.</param>
        protected virtual void RS( bool disposing ) {
        }

        #endregion

        /// <summary>
        /// Marks the beginning of a collection of updates to the node
        /// </summary>
        public void NHB() {
            // Calls must pair with OHB, usually inside try/finally as in ND and HY, or change
            // events stay held back for good.
            this.updateCount++;
        }

        /// <summary>
        /// Marks the ending of a collection of updates to the node
        /// </summary>
        public void OHB() {
            // An extra OHB without a matching NHB makes the count negative, and events then stay
            // held back.
            this.updateCount--;
            if (this.updateCount == 0) {
                // Raises one event for the whole batch, and only if a setter changed something
                // while the batch was open.
                if (this.changePending) {
                    this.MAB( EventArgs.Empty );
                }
            }
        }

        /// <summary>
        /// Refreshes any information for the node
        /// </summary>
        public virtual void DF() {
        }

        /// <summary>
        /// Clears any current information about the node
        /// </summary>
        protected virtual void VX() {
        }

        /// <summary>
        /// Gets a name that describes this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String"/> that represents this instance.
        /// </returns>
        public override string ToString() {
            return this.XC;
        }

        /// <summary>
        /// Determines whether the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>.
        /// </summary>
        /// <returns>
        /// true if the specified object is equal to the current object; otherwise, false.
        /// </returns>
        /// <param name="obj">The object to compare with the current object. </param>
        /// <filterpriority>2</filterpriority>
        public override bool Equals( object obj ) {
            // Any SUD with the same connection string counts as equal, ignoring case, and
            // GetHashCode below ignores case too.
            var sConfig = obj as SUD;
            if (null != sConfig) {
                return String.Equals( sConfig.TB, this.connectionString, StringComparison.OrdinalIgnoreCase );
            }
            return base.Equals( obj );
        }

        /// <summary>
        /// Serves as a hash function for a particular type. 
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        /// <filterpriority>2</filterpriority>
        public override int GetHashCode() {
            // Nodes with an empty connection string, which Equals counts equal, all hash to 0.
            // Setting TB later changes the hash, so a node must not be changed while it sits in a
            // hashed collection.
            if (!String.IsNullOrEmpty( this.connectionString )) {
                return StringComparer.OrdinalIgnoreCase.GetHashCode( this.connectionString );
            }
            return 0;
        }

        /// <summary>
        /// Applies settings from the specified source, mostly only where
        /// those settings are not already defined
        /// </summary>
        /// <param name="source">The source.</param>
        public virtual void ND( object source ) {
            // Sources that are not SUD are ignored without error.
            var sConfig = source as SUD;
            if (null != sConfig) {
                // Holds change events back so the merge raises at most one, in OHB below.
                NHB();
                try {
                    // Writes the field, not the TB setter, so this step raises no event of its
                    // own.
                    if (String.IsNullOrEmpty( this.TB )) {
                        this.connectionString = sConfig.TB;
                    }
                    if (!String.IsNullOrEmpty( sConfig.CY )) {
                        if (String.IsNullOrEmpty( this.CY )) {
                            this.CY = sConfig.CY;
                        }
                    }
                    if (!String.IsNullOrEmpty( sConfig.BY ) &&
                        String.IsNullOrEmpty( this.BY )) {
                        this.BY = sConfig.BY;
                    }
                    if (!String.IsNullOrEmpty( sConfig.DY )) {
                        if (String.IsNullOrEmpty( this.DY )) {
                            this.DY = sConfig.DY;
                        }
                    }
                    // The icon is the one setting the source always overrides, unless the source
                    // has TUD.None.
                    if (sConfig.KU != TUD.None) {
                        this.KU = sConfig.KU;
                    }
                    if (!String.IsNullOrEmpty( sConfig.FY )) {
                        if (String.IsNullOrEmpty( this.deviceMark )) {
                            this.FY = sConfig.FY;
                        }
                    }
                    if (!String.IsNullOrEmpty( sConfig.GY )) {
                        if (String.IsNullOrEmpty( this.metadataUrl )) {
                            this.GY = sConfig.GY;
                        }
                    }
                    // This tests the target for empty but not the source, so an empty or null
                    // source serial is copied across as is.
                    if (String.IsNullOrEmpty( this.AY ) &&
                        String.IsNullOrEmpty( this.serialNumber )) {
                        this.AY = sConfig.AY;
                    }
                    if (!String.IsNullOrEmpty( sConfig.XX )) {
                        if (String.IsNullOrEmpty( this.uniqueKey )) {
                            this.XX = sConfig.XX;
                        }
                    }
                    // Copied without a check, so the source always decides this flag.
                    this.IsUnknown = sConfig.IsUnknown;
                    var sDeviceName = this.DY;
                    // Strips a leading manufacturer and then a leading model from the merged name.
                    // For example, with maker "Acme" and model "X1", "Acme X1 Pro" becomes " X1
                    // Pro" after the maker step. That does not start with "X1", so the result is "
                    // X1 Pro".
                    if (!CVK.I( sDeviceName )) {
                        sDeviceName = sDeviceName.Trim();
                        var sManufacturer = this.BY;
                        if (!String.IsNullOrEmpty( sManufacturer )) {
                            // The match ignores case here. XC does the same strip with case.
                            if (sDeviceName.StartsWith( sManufacturer, StringComparison.CurrentCultureIgnoreCase )) {
                                sDeviceName = sDeviceName.Substring( sManufacturer.Length );
                            }
                        }
                        var sModelName = this.CY;
                        if (!String.IsNullOrEmpty( sModelName )) {
                            if (sDeviceName.StartsWith( sModelName, StringComparison.CurrentCultureIgnoreCase )) {
                                sDeviceName = sDeviceName.Substring( sModelName.Length );
                            }
                        }
                        this.DY = sDeviceName;
                    }
                }
                finally {
                    OHB();
                }
            }
        }

        /// <summary>
        /// Requests data from the device to work-out what kind of device this is
        /// </summary>
        public IDeviceTask WX( ZALRELIN.Device.SyncCompletedHandler completed, object state ) {
            // While a detection is still running, another caller joins it rather than starting a
            // second request.
            ITK current = this.detection;
            if (null != current) {
                ((KTK)current).VF( completed, state );
                return current;
            }
            else {
                // CompletedHandler goes first in the delegate chain, so detection is cleared
                // before the caller's handler runs. A call to WX from inside that handler
                // therefore starts a new detection.
                ITK started = new ITK( new USK( ProcessUrlReadStarting ), null, new ZALRELIN.Device.SyncCompletedHandler( CompletedHandler ) + completed, state );
                this.detection = started;
                this.detectionQueue.I( started );
                started.IB();
                return started;
            }
        }

        /// <summary>
        /// Called when the detection process has concluded
        /// </summary>
        void CompletedHandler( object sender, ZALRELIN.Device.SyncCompletedEventArgs e ) {
            this.detection = null;
        }

        /// <summary>
        /// Called for each URL to read during detection process
        /// </summary>
        bool ProcessUrlReadStarting( ITK sender, object state ) {
            bool result = false;
            // A list of URLs takes priority. The single URL and the serial-number lookup are tried
            // only when the list is empty.
            if (null != this.metadataUrls && this.metadataUrls.Length > 0) {
                result = ProcessUrlReadStarting( sender, ref this.metadataFile );
            }
            else {
                result = ProcessUrlReadStarting( sender, this.metadataUrl, ref this.metadataFile );
                if (!result) {
                    var sName = this.DY;
                    // Only a named device with LY true falls back to building a lookup URL on the
                    // host and scheme of the GMK.Z.Z.TB address.
                    if (this.lookupBySerial) {
                        if (!String.IsNullOrEmpty( sName )) {
                            if (this.LY) {
                                Uri sUri = new Uri( GMK.Z.Z.TB );
                                // The device name is used as the serial, with every NOB.I( 3587 )
                                // piece removed before it goes into the query.
                                var xUrl = String.Format( @"{0}://{1}/rp/devmetadata?SerialNum={2}", sUri.Scheme, sUri.Host, sName.Replace( NOB.I( 3587 ), String.Empty ) );

                                result = ProcessUrlReadStarting( sender, xUrl, ref this.metadataFile );
                                if (result) {
                                    // Setting GY clears metadataFromSerial, so the flag must be
                                    // set after it.
                                    this.GY = xUrl;
                                    this.metadataFromSerial = true;
                                }
                            }
                        }
                    }
                }
            }
            // Hands the downloaded file path to the sender only when a read started.
            if (result) {
                ((KTK)sender).DB = this.metadataFile;
            }
            return result;
        }

        /// <summary>
        /// Process "urls" from an array
        /// </summary>
        bool ProcessUrlReadStarting( ITK sender, ref string result ) {
            bool done = false;
            // Process each metadata url in order 
            foreach (var xUrl in this.metadataUrls) {
                done = ProcessUrlReadStarting( sender, xUrl, ref result );
                if (done) {
                    break;
                }
            }
            return done;
        }

        /// <summary>
        /// Processes the UrlNode to read and start processing the data
        /// </summary>
        bool ProcessUrlReadStarting( ITK sender, string urlNode, ref string result ) {
            bool done = false;
            if (!String.IsNullOrEmpty( urlNode )) {
                // The read is built every time, but the result file is kept only when the sender
                // accepts the read.
                var siReadData = PTK.VF( GMK.Z.Z.IB, urlNode, QGK.Default, OOB.I );
                done = sender.UE( siReadData );
                if (done) {
                    result = siReadData.CF;
                }
            }
            return done;
        }

        /// <summary>
        /// Raises the MU event.
        /// </summary>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        public void MAB( EventArgs e ) {
            // While a batch is open nothing is raised. The change is only recorded as pending.
            if (this.updateCount == 0) {
                var handler = this.MU;
                if (handler != null) {
                    handler( this, e );
                }
            }
            // Clears the pending flag once the event has been raised outside a batch.
            this.changePending = (0 != this.updateCount);
        }

        /// <summary>
        /// Gets/sets the connection string
        /// </summary>
        public string TB {
            get {
                return this.connectionString;
            }
            set {
                if (!String.Equals( value, this.connectionString )) {
                    this.connectionString = value;
                    this.MAB( EventArgs.Empty );
                }
            }
        }

        /// <summary>
        /// Gets/sets the unique key
        /// </summary>
        public virtual string XX {
            get {
                return this.uniqueKey;
            }
            set {
                if (!String.Equals( value, this.uniqueKey )) {
                    this.uniqueKey = value;
                    // The device id takes the first non-empty key and is never changed by later
                    // keys.
                    if (String.IsNullOrEmpty( this.uniqueDeviceId )) {
                        this.uniqueDeviceId = value;
                    }
                    this.MAB( EventArgs.Empty );
                }
            }
        }

        /// <summary>
        /// Gets the unique device id
        /// </summary>
        public string YX {
            get {
                return this.uniqueDeviceId;
            }
        }

        /// <summary>
        /// Gets/sets the comment
        /// </summary>
        public string ZX {
            get {
                return this.comment;
            }
            set {
                if (!String.Equals( value, this.comment )) {
                    this.comment = value;
                    this.MAB( EventArgs.Empty );
                }
            }
        }

        /// <summary>
        /// Gets a friendly name for this instance
        /// </summary>
        public virtual string XC {
            get {
                // A non-empty comment replaces the whole built name, including the colour suffix.
                string result = this.ZX;
                if (CVK.I( result )) {
                    var sName = this.DY;
                    var sManufacturer = this.BY;
                    var sModelName = this.CY;
                    string sNewModelName;
                    if (null != sModelName) {
                        // The model is trimmed only for the lookup. If no entry matches, the raw
                        // model is used as it is.
                        if (modelNames.TryGetValue( CVK.Z( sModelName ).Trim(), out sNewModelName )) {
                            sModelName = sNewModelName;
                        }
                    }
                    var sSerialNumber = this.AY;
                    if (!String.IsNullOrEmpty( sName )) {
                        sName = sName.Trim();
                        // Unlike ND, this strip keeps case and removes only one prefix, the
                        // manufacturer if it matches, otherwise the model.
                        if (!String.IsNullOrEmpty( sManufacturer ) && sName.StartsWith( sManufacturer )) {
                            sName = sName.Substring( sManufacturer.Length );
                        }
                        else if (!String.IsNullOrEmpty( sModelName ) && sName.StartsWith( sModelName )) {
                            sName = sName.Substring( sModelName.Length );
                        }
                    }
                    if (!String.IsNullOrEmpty( sName )) {
                        // Puts the model in front of the name when there is one, otherwise the
                        // manufacturer. For example, model "X1" and name "Pro" give "X1", then
                        // NOB.I( 3587 ), then "Pro".
                        if (!String.IsNullOrEmpty( sModelName ) &&
                            !sName.StartsWith( sModelName, StringComparison.CurrentCultureIgnoreCase )) {
                            result = sModelName + NOB.I( 3587 ) + sName;
                        }
                        else if (!String.IsNullOrEmpty( sManufacturer ) &&
                            !sName.StartsWith( sManufacturer, StringComparison.CurrentCultureIgnoreCase )) {
                            result = sManufacturer + NOB.I( 3587 ) + sName;
                        }
                        else {
                            result = sName;
                        }
                    }
                    if (!String.IsNullOrEmpty( sSerialNumber )) {
                        // The serial is wrapped in the NOB.I( 3590 ) and NOB.I( 3593 ) pieces and
                        // appended, unless the name already starts with it.
                        if (null == sName || !sName.StartsWith( sSerialNumber )) {
                            result = String.Concat( result, NOB.I( 3590 ), sSerialNumber, NOB.I( 3593 ) );
                        }
                    }
                    // Uses the NOB.I( 3596 ) text when nothing else gave a name.
                    if (String.IsNullOrEmpty( result )) {
                        result = NOB.I( 3596 );
                    }
                    String szAppend = String.Empty;
                    switch (this.JY) {
                        case UUD.Red:
                            szAppend = NOB.I( 3625 );
                            break;
                        case UUD.Unknown:
                            szAppend = NOB.I( 3656 );
                            break;
                        case UUD.Web:
                            szAppend = NOB.I( 3677 );
                            break;
                    }
                    // Checking the ending keeps the suffix from being added twice.
                    if (!result.EndsWith( szAppend, StringComparison.InvariantCultureIgnoreCase )) {
                        result = String.Concat( result, szAppend );
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Gets/sets the serial number
        /// </summary>
        public string AY {
            get {
                return this.serialNumber;
            }
            set {
                if (!String.Equals( value, this.serialNumber )) {
                    this.serialNumber = value;
                    this.MAB( EventArgs.Empty );
                }
            }
        }

        /// <summary>
        /// Gets/sets the manufacturer
        /// </summary>
        public string BY {
            get {
                return this.manufacturer;
            }
            set {
                if (!String.Equals( value, this.manufacturer )) {
                    this.manufacturer = value;
                    this.MAB( EventArgs.Empty );
                }
            }
        }

        /// <summary>
        /// Gets/sets the model
        /// </summary>
        public string CY {
            get {
                return this.modelName;
            }
            set {
                if (!String.Equals( value, this.modelName )) {
                    this.modelName = value;
                    this.MAB( EventArgs.Empty );
                }
            }
        }

        /// <summary>
        /// Gets/sets the device name
        /// </summary>
        public string DY {
            get {
                return this.deviceName;
            }
            set {
                if (!String.Equals( value, this.deviceName )) {
                    this.deviceName = value;
                    this.MAB( EventArgs.Empty );
                }
            }
        }

        /// <summary>
        /// Gets/sets additional information
        /// </summary>
        public string ZH {
            get {
                return this.additionalInfo;
            }
            set {
                if (!String.Equals( value, this.additionalInfo )) {
                    this.additionalInfo = value;
                    this.MAB( EventArgs.Empty );
                }
            }
        }

        /// <summary>
        /// Gets/sets the icon
        /// </summary>
        public TUD KU {
            get {
                return this.icon;
            }
            set {
                if (value != this.icon) {
                    this.icon = value;
                    this.MAB( EventArgs.Empty );
                }
            }
        }

        /// <summary>
        /// Gets/sets the version of this device
        /// </summary>
        public Version EY {
            get {
                return this.firmwareVersion;
            }
            set {
                // Object.Equals treats two nulls as equal and compares Version by value.
                if (!Object.Equals( this.firmwareVersion, value )) {
                    this.firmwareVersion = value;
                    this.MAB( EventArgs.Empty );
                }
            }
        }

        /// <summary>
        /// Gets/sets the mark of the web device
        /// </summary>
        public string FY {
            get {
                return this.deviceMark;
            }
            set {
                if (!String.Equals( value, this.deviceMark )) {
                    this.deviceMark = value;
                    this.MAB( EventArgs.Empty );
                }
            }
        }

        /// <summary>
        /// Gets/sets the metadata url
        /// </summary>
        public string GY {
            get {
                return this.metadataUrl;
            }
            set {
                if (!String.Equals( value, this.metadataUrl )) {
                    this.metadataUrl = value;
                    // Any direct write means the URL no longer comes from the serial lookup.
                    this.metadataFromSerial = false;
                    this.MAB( EventArgs.Empty );
                }
            }
        }

        /// <summary>
        /// Gets/sets the metadata urls
        /// </summary>
        public string[] HY {
            get {
                return this.metadataUrls;
            }
            set {
                // Compares the array reference, so putting the same array back after changing its
                // entries raises no event.
                if (value != this.metadataUrls) {
                    // The batch makes the array change and the GY change raise a single event.
                    this.NHB();
                    try {
                        this.metadataUrls = value;
                        string sUrl;
                        if (null != value && value.Length > 0) {
                            sUrl = this.metadataUrls[0];
                        }
                        else {
                            sUrl = String.Empty;
                        }
                        this.GY = sUrl;
                    }
                    finally {
                        this.OHB();
                    }
                }
            }
        }

        /// <summary>
        /// Gets the local file holding the metadata
        /// </summary>
        public string IY {
            get {
                // A file from the last detection takes priority over the cached copy of the URL.
                if (!String.IsNullOrEmpty( this.metadataFile )) {
                    return this.metadataFile;
                }
                // If no file name taken from the result was found then return the cached url file name 
                if (!String.IsNullOrEmpty( this.metadataUrl )) {
                    var sResultFileName = PTK.VF( this.metadataUrl, GMK.Z.Z.IB );
                    if (!String.IsNullOrEmpty( sResultFileName )) {
                        FileInfo xFileInfo = new FileInfo( sResultFileName );
                        // An empty cached file counts as having no metadata.
                        if (xFileInfo.Exists && 0 < xFileInfo.Length) {
                            return sResultFileName;
                        }
                    }
                }
                return String.Empty;
            }
        }

        /// <summary>
        /// Gets/sets the web type of the web device
        /// </summary>
        public UUD JY {
            get {
                return this.color;
            }
            set {
                if (value != this.color) {
                    this.color = value;
                    this.MAB( EventArgs.Empty );
                }
            }
        }

        /// <summary>
        /// Gets whether a specific model is set
        /// </summary>
        public bool KY {
            get {
                // A model of "[DEFAULT]" or "Generic", in any case, does not count as a specific
                // model.
                return !String.IsNullOrEmpty( this.modelName )
                    && !String.Equals( this.modelName, "[DEFAULT]", StringComparison.OrdinalIgnoreCase )
                    && !String.Equals( this.modelName, "Generic", StringComparison.InvariantCultureIgnoreCase );

            }
        }

        /// <summary>
        /// True when the device name is set and is none of the placeholder names below. The
        /// serial-number lookup in detection runs only when this is true.
        /// </summary>
        public bool LY {
            get {
                return !String.IsNullOrEmpty( this.deviceName )
                    && !String.Equals( this.deviceName, "[DEFAULT]", StringComparison.OrdinalIgnoreCase )
                    && !String.Equals( this.deviceName, NOB.I( 3727 ), StringComparison.OrdinalIgnoreCase )
                    && !String.Equals( this.deviceName, NOB.I( 3740 ), StringComparison.OrdinalIgnoreCase )
                    && !String.Equals( this.deviceName, NOB.I( 3769 ), StringComparison.OrdinalIgnoreCase );
            }
        }

        /// <summary>
        /// Gets/sets whether the device is a skeleton device 
        /// </summary>
        public bool IsUnknown { get; set; }

        /// <summary>
        /// Called when any property changes in the configuration
        /// </summary>
        public event EventHandler MU;
    }
}
