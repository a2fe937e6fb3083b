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
		static Resource()
		{
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
		
		public partial class Attribute
		{
			
			static Attribute()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Attribute()
			{
			}
		}
		
		public class Boolean
		{
			public const int abc_action_bar_embed_tabs = 2130968576;
			
			public const int abc_config_actionMenuItemAllCaps = 2130968577;
			
			public const int config_materialPreferenceIconSpaceReserved = 2130968578;
			
			public const int is_tablet = 2130968579;
			
			public const int mtrl_btn_textappearance_all_caps = 2130968580;
			
			static Boolean()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Boolean()
			{
			}
		}
		
		public partial class Color
		{
			
			static Color()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Color()
			{
			}
		}
		
		public partial class Dimension
		{
			
			static Dimension()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Dimension()
			{
			}
		}
		
		public partial class Drawable
		{
			
			// aapt resource value: 0x7f070000
			public const int appiconfw = 2131165184;
			
			// aapt resource value: 0x7f070001
			public const int notification_icon = 2131165185;
			
			static Drawable()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Drawable()
			{
			}
		}
		
		public partial class Layout
		{
			
			// aapt resource value: 0x7f0b0000
			public const int Tabbar = 2131427328;
			
			// aapt resource value: 0x7f0b0001
			public const int Toolbar = 2131427329;
			
			static Layout()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Layout()
			{
			}
		}
		
		public partial class Raw
		{
			
			// aapt resource value: 0x7f0e0000
			public const int admin = 2131623936;
			
			// aapt resource value: 0x7f0e0001
			public const int board_alarm = 2131623937;
			
			// aapt resource value: 0x7f0e0002
			public const int board_alarm_critical = 2131623938;
			
			// aapt resource value: 0x7f0e0003
			public const int fire_alarm = 2131623939;
			
			static Raw()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Raw()
			{
			}
		}
		
		public partial class String
		{
			
			// aapt resource value: 0x7f100000
			public const int gcm_defaultSenderId = 2131755008;
			
			// aapt resource value: 0x7f100001
			public const int google_app_id = 2131755009;
			
			static String()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private String()
			{
			}
		}
		
		public partial class Style
		{
			
			static Style()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Style()
			{
			}
		}
		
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
