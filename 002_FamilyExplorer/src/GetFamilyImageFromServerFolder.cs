/*
 * Holds the state for loading family preview images from a server folder, plus a delay routine
 * that waits longer when the remote service reports more pending tasks. WaitMoreTime blocks the
 * calling thread for at least 4 s.
 */
namespace FamilyExplorer
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using System.Windows.Forms;

    public class GetFamilyImageFromServerFolder
    {
        private RemoteFamilyService.WebService WS_Helper;
        private RemoteFamilyDBService.FamilyService WS_Database;
        /// <summary>
        /// Static, so it is shared by every instance, like bmp, unlike currentParentPath.
        /// </summary>
        public static string mPath;

        public string currentParentPath;

        public InvokeOtherThead MainThread;  //to invoke other thread like for loop to image on GUI thread
        public string currentJpegFilePath;

        public static System.Drawing.Bitmap bmp;

        public delegate void InvokeOtherThead(System.Drawing.Bitmap pic, string filePath);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public GetFamilyImageFromServerFolder()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void WaitMoreTime()
        {
            try
            {
                // The sleep is about 33 ms times the power of two nearest the pending count: 1
                // pending gives 33 ms, and 5 gives log2 ≈ 2.32, which rounds to 2, so 132 ms.
                double pendingTasks = (double)this.WS_Helper.isTaskPending();

                int istart = (int)(Math.Log(pendingTasks, 2.0) + 0.5);
				double istop = istart + 1;
				// The loop always runs exactly once, with i = istart. For 8 pending that is
				// 2^3*33 = 264 ms.
				for (double i = istart; i < istop; i += 1.0)
				{
					Thread.Sleep((int)(Math.Pow(2.0, i) * 33.0 + 0.5));
				}



            }

            catch (Exception ex)

            {

                MessageBox.Show("同方环艺平台加载时无法获取估计时间。\n\n"

                    + ex.Message,

                    "ZenbeVio文件检索平台");

                // After the message, a fixed 1 s replaces the estimated wait.
                Thread.Sleep(1000);

            }

            finally

            {
                // The loop runs for i = 15, 30 and 45, giving three 1 s sleeps; with the sleep
                // after it, every call waits at least 4 s more.
                for (double i = 15.0; i < 60.0; i += 15.0)

                {
					Thread.Sleep(1000);
                }

                Thread.Sleep(1000);

            }
        }
    }
}
