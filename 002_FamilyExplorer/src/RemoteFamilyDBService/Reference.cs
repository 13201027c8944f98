using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;


namespace FamilyExplorer.RemoteFamilyDBService
{
    [DebuggerStepThrough, GeneratedCode("System.Web.Services", "4.0.30319.33440")]
    public class EditDataCompletedEventArgs : AsyncCompletedEventArgs
    {
        private object[] results;
    }

	[DebuggerStepThrough, GeneratedCode("System.Web.Services", "4.0.30319.33440")]
	public class DeleteDataCompletedEventArgs : AsyncCompletedEventArgs
    {
        private object[] results;
    }



	[DebuggerStepThrough, GeneratedCode("System.Web.Services", "4.0.30319.33440")]
	public class EditCateGoryDataCompletedEventArgs : AsyncCompletedEventArgs
    {
        private object[] results;
    }


    [GeneratedCode("System.Web.Services", "4.0.30319.33440"), DebuggerStepThrough]
    public class EditPathDataCompletedEventArgs : AsyncCompletedEventArgs
    {
        private object[] results;
    }
}
