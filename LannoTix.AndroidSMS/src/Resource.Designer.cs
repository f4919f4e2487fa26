#pragma warning disable 1591

namespace LannoTix.AndroidSMS {
    
    
    /// <summary>
    ///  Resource
    ///</summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.2.2.120")]
    public partial class Resource {
        
        static Resource() {
            global::Android.Runtime.ResourceIdManager.UpdateIdValues();
        }
        
        public partial class Attribute {
            
            static Attribute() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Attribute() {
            }
        }
        
        public partial class Boolean {
            
            // aapt resource value: 0x7f040000
            public const int abc_action_bar_embed_tabs = 2130968576;
            
            // aapt resource value: 0x7f040001
            public const int abc_config_actionMenuItemAllCaps = 2130968577;
            
            // aapt resource value: 0x7f040002
            public const int config_materialPreferenceIconSpaceReserved = 2130968578;
            
            // aapt resource value: 0x7f040003
            public const int default_circle_indicator_centered = 2130968579;
            
            // aapt resource value: 0x7f040004
            public const int default_circle_indicator_snap = 2130968580;
            
            // aapt resource value: 0x7f040005
            public const int enable_system_alarm_service_default = 2130968581;
            
            // aapt resource value: 0x7f040006
            public const int enable_system_foreground_service_default = 2130968582;
            
            // aapt resource value: 0x7f040007
            public const int enable_system_job_service_default = 2130968583;
            
            // aapt resource value: 0x7f040008
            public const int is_tablet = 2130968584;
            
            // aapt resource value: 0x7f040009
            public const int mtrl_btn_textappearance_all_caps = 2130968585;
            
            // aapt resource value: 0x7f04000a
            public const int workmanager_test_configuration = 2130968586;
            
            static Boolean() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Boolean() {
            }
        }
        
        public partial class Color {
            
            static Color() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Color() {
            }
        }
        
        public partial class Drawable {
            
            // aapt resource value: 0x7f070000
            public const int notifications_icon = 2131165184;
            
            // aapt resource value: 0x7f070001
            public const int sms_appoint_logo = 2131165185;
            
            // aapt resource value: 0x7f070002
            public const int sms_default_logo = 2131165186;
            
            // aapt resource value: 0x7f070003
            public const int sms_high_logo = 2131165187;
            
            // aapt resource value: 0x7f070004
            public const int sms_msg_logo = 2131165188;
            
            static Drawable() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Drawable() {
            }
        }
        
        public partial class Layout {
            
            // aapt resource value: 0x7f0b0000
            public const int Tabbar = 2131427328;
            
            // aapt resource value: 0x7f0b0001
            public const int Toolbar = 2131427329;
            
            static Layout() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Layout() {
            }
        }
        
        public partial class Raw {
            
            // aapt resource value: 0x7f0f0000
            public const int sound_notification = 2131689472;
            
            static Raw() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Raw() {
            }
        }
        
        public partial class Styleable {
            private Styleable() {
            }
        }
        
        public class Xml {
            
            // aapt resource value: 0x7f130000
            public const int image_share_filepaths = 2131951616;
            
            // aapt resource value: 0x7f130001
            public const int network_security_config = 2131951617;
            
            // aapt resource value: 0x7f130002
            public const int xamarin_essentials_fileprovider_file_paths = 2131951618;
            
            static Xml() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Xml() {
            }
        }
    }
}
#pragma warning restore 1591
