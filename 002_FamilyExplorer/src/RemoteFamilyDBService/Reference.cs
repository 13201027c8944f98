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

        internal EditDataCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }
    }

	[DebuggerStepThrough, GeneratedCode("System.Web.Services", "4.0.30319.33440")]
	public class DeleteDataCompletedEventArgs : AsyncCompletedEventArgs
    {
        private object[] results;

        internal DeleteDataCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }
    }



	[DebuggerStepThrough, GeneratedCode("System.Web.Services", "4.0.30319.33440")]
	public class EditCateGoryDataCompletedEventArgs : AsyncCompletedEventArgs
    {
        private object[] results;

        internal EditCateGoryDataCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }
    }


    [GeneratedCode("System.Web.Services", "4.0.30319.33440"), DebuggerStepThrough]
    public class EditPathDataCompletedEventArgs : AsyncCompletedEventArgs
    {
        private object[] results;

        internal EditPathDataCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }
    }
}
