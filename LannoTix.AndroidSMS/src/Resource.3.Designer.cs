#pragma warning disable 1591

namespace LannoTix.AndroidSMS {
    
    
    /// <summary>
    ///  A container for managed resource types. 
    /// </summary>
    public partial class Resource {
        
        public partial class Color {
            
            static Color() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Color() {
            }
        }
    }
}
#pragma warning restore 1591
