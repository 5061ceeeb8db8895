/*
 * The one place that hears every router port mapping's status changes: PortMapping reports each
 * real change to SharedInstance, which hands the mapping on to the DidChangeMappingStatus event.
 */
using System;

namespace TortaVex
{
    public class PortMapper
    {
        private static readonly PortMapper sharedInstance = new PortMapper();

        /// <summary>Raised after a mapping's status has changed, with the mapping.</summary>
        public event Action<PortMapping> DidChangeMappingStatus;

        private PortMapper() {
        }

        public static PortMapper SharedInstance {
            get { return sharedInstance; }
        }

        internal void OnDidChangeMappingStatus(PortMapping mapping) {
            Action<PortMapping> handler = DidChangeMappingStatus;
            if (handler != null) {
                handler(mapping);
            }
        }
    }
}
