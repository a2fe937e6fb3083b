#pragma warning disable 1591

[assembly: global::Android.Runtime.ResourceDesignerAttribute("FWmobile.Droid.Resource", IsApplication=true)]

namespace FWmobile.Droid
{
	
	
	/// <summary>
	///  Helper classes that expose any resources in the application.
	///  Activities and Fragments should use these helpers to
	/// retrieve the appropriate things at runtime.
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.2.2.120")]
	public partial class Resource
	{
		
		/// <summary>
		///  The inner class Styleable contains the resources names for styled items.
		///  Assign to an Android widget attribute during the programmatic construction of a widget to resolve any
		/// appropriate value as defined in the runtime stylesheet.
		/// </summary>
		public partial class Styleable
		{
			
			private Styleable()
			{
			}
		}
		
		public partial class Xml
		{
			
			// aapt resource value: 0x7f0f0000
			public const int image_share_filepaths = 2131951616;
			
			// aapt resource value: 0x7f0f0001
			public const int provider_paths = 2131951617;
			
			// aapt resource value: 0x7f0f0002
			public const int xamarin_essentials_fileprovider_file_paths = 2131951618;
			
			static Xml()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Xml()
			{
			}
		}
	}
}
#pragma warning restore 1591
