/*
 * Cycles a title bar through three image pairs on a timer, playing one storyboard per step. The
 * constructor looks up the three storyboards in AnimationTitleBar's resources.
 * StartTimeChangeTitleBar then creates a thread-pool timer whose callback moves onto
 * BootstrapperDispatcher, runs the transition for the current index and advances the index. After
 * construction that index changes only inside the dispatcher call.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

using static Setup.Bootstrapper.QuabevanPlusBA;

namespace Setup.Bootstrapper
{
    /// <summary>
    /// Logica di interazione per ProductTitleBar.xaml
    /// </summary>
    public partial class ProductTitleBar : UserControl
    {
        #region Startup

        public ProductTitleBar()
        {
            // Must run before FindResource so that AnimationTitleBar exists. A Storyboard lookup
            // that yields a null (wrong resource type) makes SetNewAnimateTitleBar do nothing.
            InitializeComponent();

            // Valorizza la visualizzazione dela titleBar
            actualTitleBarIndex = TitleBarIndex.TitleBasic;
            sbBasicArch = AnimationTitleBar.FindResource("Animation_BasicToArch") as Storyboard;
            sbArchMep = AnimationTitleBar.FindResource("Animation_ArchToMep") as Storyboard;
            sbMepBasic = AnimationTitleBar.FindResource("Animation_MepToBasic") as Storyboard;
        }

        #endregion

        #region Title bar animation

        /// <summary>
        /// Values are consecutive, so adding 1 to the index steps to the next banner.
        /// </summary>
        private enum TitleBarIndex { TitleBasic = 0, TitleArch = 1, TitleMep = 2 };
        private TitleBarIndex actualTitleBarIndex = TitleBarIndex.TitleBasic;

        private Storyboard sbBasicArch = null;
        private Storyboard sbArchMep = null;
        private Storyboard sbMepBasic = null;

        /// <summary>
        /// Kept in a field so the timer stays referenced while it keeps ticking.
        /// </summary>
        private System.Threading.Timer titleBarTimer = null;

        public void StartTimeChangeTitleBar()
        {
            // Created with no due time, so it does not fire until Change below sets the schedule.
            titleBarTimer = new System.Threading.Timer(onTimeChangeTitleBar);
            // First tick after timeChangeTitleBar, then one every timeChangeTitleBar; each tick
            // starts one banner transition.
            titleBarTimer.Change(InstallDefine.timeChangeTitleBar, InstallDefine.timeChangeTitleBar);

        }

        private void onTimeChangeTitleBar(Object state)
        {
            // The callback runs on a thread-pool thread, and WPF elements may only be touched on
            // their dispatcher thread. Invoke blocks this thread until the UI work finishes.
            BootstrapperDispatcher.Invoke(new Action(() =>
            {
                SetNewAnimateTitleBar();
                actualTitleBarIndex = actualTitleBarIndex + 1;
                // Wraps after TitleMep back to TitleBasic, so the cycle is 0, 1, 2, 0.
                if (actualTitleBarIndex > TitleBarIndex.TitleMep) actualTitleBarIndex = TitleBarIndex.TitleBasic;
            }));
        }

        /// <summary>
        /// If any storyboard is missing it returns without touching visibility, but the caller
        /// still advances the index.
        /// </summary>
        private void SetNewAnimateTitleBar()
        {
            if (sbBasicArch == null
                || sbArchMep == null
                || sbMepBasic == null) return;


            // Shows the pair for the current index, hides the other four and restarts the
            // storyboard that leads away from it. For example, TitleArch shows B1 and B2 and plays
            // ArchToMep. Stop before Begin makes the animation replay from its start.
            switch (actualTitleBarIndex)
            {
                case TitleBarIndex.TitleBasic:
                    sbBasicArch.Stop();
                    MovingImageA1.Visibility = Visibility.Visible;
                    MovingImageA2.Visibility = Visibility.Visible;
                    MovingImageB1.Visibility = Visibility.Collapsed;
                    MovingImageB2.Visibility = Visibility.Collapsed;
                    MovingImageC1.Visibility = Visibility.Collapsed;
                    MovingImageC2.Visibility = Visibility.Collapsed;
                    sbBasicArch.Begin();
                    break;

                case TitleBarIndex.TitleArch:
                    sbArchMep.Stop();
                    MovingImageB1.Visibility = Visibility.Visible;
                    MovingImageB2.Visibility = Visibility.Visible;
                    MovingImageA1.Visibility = Visibility.Collapsed;
                    MovingImageA2.Visibility = Visibility.Collapsed;
                    MovingImageC1.Visibility = Visibility.Collapsed;
                    MovingImageC2.Visibility = Visibility.Collapsed;
                    sbArchMep.Begin();
                    break;

                case TitleBarIndex.TitleMep:
                    sbMepBasic.Stop();
                    MovingImageC1.Visibility = Visibility.Visible;
                    MovingImageC2.Visibility = Visibility.Visible;
                    MovingImageA1.Visibility = Visibility.Collapsed;
                    MovingImageA2.Visibility = Visibility.Collapsed;
                    MovingImageB1.Visibility = Visibility.Collapsed;
                    MovingImageB2.Visibility = Visibility.Collapsed;
                    sbMepBasic.Begin();
                    break;
            }

        }

        #endregion
    }
}
