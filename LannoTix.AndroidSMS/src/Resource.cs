#if __MonoCS__
#pragma warning disable 219
#pragma warning disable 414
#endif // __MonoCS__

namespace LannoTix.AndroidSMS {
	public partial class Resource {
		
		public partial class Style {
			
			static Style() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Style() {
			}
		}
	}
}
#pragma warning restore 219
#if __MonoCS__
#pragma warning restore 414
#endif
