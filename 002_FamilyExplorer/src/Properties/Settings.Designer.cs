namespace FamilyExplorer.Properties
{
    using System.CodeDom.Compiler;
    using System.Configuration;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;

    [GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0.0")]
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance;

		[MethodImpl(MethodImplOptions.NoInlining)]
        public Settings()
        {
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		static Settings()
        {
           defaultInstance = (Settings)ApplicationSettingsBase.Synchronized(new Settings());
        }

        public static Settings Default
        {
			[MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return defaultInstance;
            }
        }

        [DefaultSettingValue("http://203.0.113.10:8080/webservice.asmx"), SpecialSetting(SpecialSetting.WebServiceUrl), DebuggerNonUserCode, ApplicationScopedSetting]
        public string FamilyExplorer_RemoteFamilyService_WebService
        {
			[MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return (string)this["FamilyExplorer_RemoteFamilyService_WebService"];
            }
        }

        [DefaultSettingValue("http://203.0.113.10:8080/familyservice.asmx"), SpecialSetting(SpecialSetting.WebServiceUrl), ApplicationScopedSetting, DebuggerNonUserCode]
        public string FamilyExplorer_RemoteFamilyDBService_FamilyService
        {
			[MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return (string)this["FamilyExplorer_RemoteFamilyDBService_FamilyService"];
            }
        }
    }
}
