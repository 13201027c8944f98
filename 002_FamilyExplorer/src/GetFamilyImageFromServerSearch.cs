/*
 * Uses the folder loader's delay pattern for keyword searches: WaitMoreTime waits for an interval
 * scaled by the service's pending-task count, then for a fixed 3 s. searchKey is static and shared
 * by all instances, while currentsearchKey belongs to each instance.
 */
namespace FamilyExplorer
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using System.Windows.Forms;

    public class GetFamilyImageFromServerSearch
    {
        private RemoteFamilyService.WebService WS_Helper;
        private RemoteFamilyDBService.FamilyService WS_Database;

        public static string searchKey;

        public string currentsearchKey;

        public InvokeOtherThead MainThread;

        public delegate void InvokeOtherThead(System.Drawing.Bitmap pic, string filePath);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public GetFamilyImageFromServerSearch()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void WaitMoreTime()
        {
            try
            {

                // 6 pending gives log2 ≈ 2.58; adding 0.5 and truncating gives 3, so the single
                // pass sleeps 264 ms.
                double pendingTasks = (double)this.WS_Helper.isTaskPending();

                int istart = (int)(Math.Log(pendingTasks, 2.0) + 0.5);
				double istop = istart + 1;
				for (double i = istart; i < istop; i += 1.0)
				{
					Thread.Sleep((int)(Math.Pow(2.0, i) * 33.0 + 0.5));
				}
            }

            catch (Exception ex)

            {

                MessageBox.Show("同方环艺平台搜索时无法获取估计时间。\n\n"

                    + ex.Message,

                    "线上素材管理");

                // On failure the fixed wait here is 1076 ms, which comes before the 3 s in
                // finally.
                Thread.Sleep(1076);

            }

            finally

            {
                // i takes the values 20 and 35, giving two 1 s sleeps. With the 1000 ms sleep
                // after, that totals 3 s.
                for (double i = 20.0; i < 40.0; i += 15.0)

                {

                    Thread.Sleep(1000);

                }

                Thread.Sleep(1000);

            }
        }
    }
}
