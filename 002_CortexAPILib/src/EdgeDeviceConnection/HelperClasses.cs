namespace EdgeDeviceConnection
{
    using System;
    using LorbeDex;

    /// @cond SHOW_PRIVATE_CLASS

    /// <summary>
    /// Arguments for EdgeDeviceIdentification event
    /// </summary>
    public class EdgeDeviceIdentificationEventArgs : EventArgs
    {
        /// <summary>
        /// Set once in the constructor, which does no null check, so consumers may see null.
        /// </summary>
        private readonly IEdgeDeviceIdentification edgeDeviceIdentification;

        /// <summary>
        /// Initializes a new instance of the EdgeDeviceIdentificationEventArgs class
        /// </summary>
        /// <param name="edgeDeviceIdentification">Device parameters</param>
        public EdgeDeviceIdentificationEventArgs(IEdgeDeviceIdentification edgeDeviceIdentification)
        {
            // The reference is stored as given, not copied.
            this.edgeDeviceIdentification = edgeDeviceIdentification;
        }

        /// <summary>
        /// gets device identification
        /// </summary>
        public IEdgeDeviceIdentification EdgeDeviceIdentification
        {
            get
            {
                return this.edgeDeviceIdentification;
            }
        }
    }

    /// <summary>
    /// Arguments for EdgeDeviceConfiguration event
    /// </summary>
    public class EdgeDeviceConfigurationEventArgs : EdgeDeviceIdentificationEventArgs
    {
        /// <summary>
        /// Holds the same object that the base class holds as its identification. The two
        /// properties differ only in their static type.
        /// </summary>
        private readonly IEdgeDeviceConfiguration edgeDeviceConfiguration;

        /// <summary>
        /// Initializes a new instance of the EdgeDeviceConfigurationEventArgs class
        /// </summary>
        /// <param name="edgeDeviceConfiguration">Device configuration</param>
        public EdgeDeviceConfigurationEventArgs(IEdgeDeviceConfiguration edgeDeviceConfiguration)
            : base(edgeDeviceConfiguration)
        {
            // Passing the configuration to the base constructor means EdgeDeviceIdentification
            // also returns this object.
            this.edgeDeviceConfiguration = edgeDeviceConfiguration;
        }

        /// <summary>
        /// gets device configuration
        /// </summary>
        public IEdgeDeviceConfiguration EdgeDeviceConfiguration
        {
            get
            {
                return this.edgeDeviceConfiguration;
            }
        }
    }

    /// <summary>
    /// Property bag update.
    /// </summary>
    public class PropretyBagEventArgs : EventArgs
    {
        private readonly IPropertyBag propertyBag;

        /// <summary>
        /// Initializes a new instance of the PropretyBagEventArgs class
        /// </summary>
        /// <param name="propertyBag">link restart attempts property bag</param>
        public PropretyBagEventArgs(IPropertyBag propertyBag)
        {
            // Stored by reference, so later changes to the bag are visible to event handlers.
            this.propertyBag = propertyBag;
        }

        /// <summary>
        /// gets link restart attempts property bag
        /// </summary>
        public IPropertyBag PropertyBag
        {
            get
            {
                return this.propertyBag;
            }
        }
    }
    /// @endcond SHOW_PRIVATE_CLASS
}
