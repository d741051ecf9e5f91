/*
 * Shows a device screen received either through ChromecastLib callbacks or through WebConnect
 * frames and images, switches the content panel between two help browsers and the picture view,
 * and drives recording, screenshots and the tool and status forms. Library callbacks and
 * WebConnect events are passed through SafeInvokeCallback or SafeBeginInvokeCallback into the
 * setters of Playing, Mirroring, MirroringType and DeviceWinStatus, and into ShowScreenSize. The
 * change handlers behind those setters update buttons, visibility and window size. MirroringType
 * records which source owns the current session; while it is not None, other connection reports
 * are refused and WebConnect listening is suspended. SessionID comes from the active source and is
 * passed to the ChromecastLib rendering and recording calls. OnShown starts the cast server in the
 * background and web listening; OnClosing stops both, taking the same lock for the server stop as
 * the start does.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Threading.Tasks;
using Zenvitor.AirPlayer.BaseForms;
using Zenvitor.AirPlayer.Controls;
using Zenvitor.CommUtilities;
using CommLib;

namespace Zenvitor.AirPlayer
{
    public partial class MainForm : AppMainForm
    {
        #region Private Constants

        /// <summary>
        /// Marks "no session": SessionID holds this value whenever no source is active, and it is
        /// restored whenever MirroringType returns to None.
        /// </summary>
        private const ulong INVALID_SESSION_ID = ulong.MaxValue;

        #endregion

        #region Private Static Fields

        /// <summary>
        /// Lazily created single instance, handed out by Instance; the constructor is private, so
        /// Instance is the only way to obtain the form.
        /// </summary>
        private static MainForm instance;
        private static object instanceMutex = new object();

        #endregion

        #region Private Fields

        private log4net.ILog log = log4net.LogManager.GetLogger(typeof(MainForm));
        private readonly Size DefaultWindowSize = DpiHelper.GetScaledSize(804, 497);

        /// <summary>
        /// Serializes the start attempts in StartAirPlay with StopAirplay, so the server is not
        /// stopped while a start or a start retry is still running.
        /// </summary>
        private readonly object airplayStartStopMutexObj = new object();
        /// <summary>
        /// Handle of picView, taken once in the constructor. It is handed to ChromecastLib as the
        /// parent window in which the library shows the stream.
        /// </summary>
        private IntPtr hShowWinHandle = IntPtr.Zero;

        /// <summary>
        /// Each callback delegate passed to ChromecastLib.StartAirplayEx is also held in a field,
        /// so the form keeps it referenced for as long as the form lives rather than only for the
        /// duration of the call.
        /// </summary>
        private CallBackReportWindowChange pfCallBackWindowStatus = null;
        private CallBackReprotConnectInfo pfCallBackConnectInfo = null;
        private CallBackWindowPixel pfCallBackWindowPixel = null;
        private CallBackAllowBlack pfCallBackAllowBlack = null;
        private CallBackGetParentWindow pfCallBackGetParentWindow = null;
        private CallBackCheckWindowExist pfCallBackCheckWindowExist = null;

        /// <summary>
        /// Id of the active session. It is written by OnDeviceConnectInfoChanged for ChromeCast and
        /// by WebConnect_WebDataConnected for WebSocket, and reset through MirroringType becoming
        /// None.
        /// </summary>
        private ulong SessionID = INVALID_SESSION_ID;

        /// <summary>
        /// Set once in OnClosing; the library callbacks check it and return at once, so they stop
        /// touching the UI while the form is shutting down.
        /// </summary>
        private bool appExiting = false;

        /// <summary>
        /// Form location captured when a drag on picView starts; picView.CaculatePos derives each
        /// new location from it.
        /// </summary>
        private Point movingStartPos = Point.Empty;

        private MainToolForm mainToolFrom = new MainToolForm();
        private MainStatusForm mainStatusForm = new MainStatusForm();

        /// <summary>
        /// Last connection type and status reported by the library, both starting at -1 (nothing
        /// reported); UpdateConnectionStatus reads them to show the "connecting" state.
        /// </summary>
        private int connectionType = -1;
        private int connectionStatus = -1;
        private string deviceIP = "";
        /// <summary>
        /// Set when the first window report or web image arrives, and cleared when the session or
        /// mirror type ends, so "Got first image" is logged once per session.
        /// </summary>
        private bool firstImageGot = false;

        /// <summary>
        /// Help browser validity flags. They are cleared when a page turns out to be unreachable
        /// and decide which browser picView_VisibleChanged shows.
        /// </summary>
        private bool localHelpValid = true;
        /// <summary>
        /// Online help starts as invalid when AppConfig.AppUseLocalHelp is set, so browserMain is
        /// never shown in that configuration.
        /// </summary>
        private bool onlineHelpValid = !AppConfig.AppUseLocalHelp;

        private int deviceWinStatus = -1;

        /// <summary>
        /// Size of the device screen currently shown; Size.Empty means nothing is shown, and both
        /// layout methods then fall back to defaults.
        /// </summary>
        private Size showScreenSize = Size.Empty;

        /// <summary>
        /// Set by StopRec(true) when a size or rotation change interrupts a recording;
        /// OnRecCompleted then starts a new recording instead of opening the output folder.
        /// </summary>
        private bool autoStartRecWhenStopped = false;
        private bool playing = false;
        private bool mirroring = false;

        private MirrorType mirroringType = MirrorType.None;

        #endregion //End of Private Fields

        #region Constructors
        private MainForm()
        {
            // InitializeComponent must come first because the next line reads picView.Handle, and
            // reading Handle creates the control's window if it does not yet exist.
            this.InitializeComponent();

            this.hShowWinHandle = this.picView.Handle;

            // Initial menu visibility only; mainMenu_Opening recomputes Register and Language
            // visibility, with different conditions, each time the menu opens.
            tsmiRegister.Visible = App.ShowRegEntry;
            tsmiCheckUpdate.Visible = App.IsProVerion;
            tsmiLang.Visible = !App.IsOnlineVersion && AppConfig.IsCN > 0;
            LoadVisualStyles();
        }

        #endregion //End of Constructors

        #region Properties

        /// <summary>
        /// Double-checked locking: the unlocked null test avoids taking the lock after creation,
        /// and the second test inside the lock stops two threads from each constructing a form.
        /// </summary>
        public static MainForm Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (instanceMutex)
                    {
                        if (instance == null)
                        {
                            instance = new MainForm();
                        }
                    }
                }
                return instance;
            }
        }

        private bool AutoStartRecWhenStopped
        {
            get { return autoStartRecWhenStopped; }
            set { autoStartRecWhenStopped = value; }
        }

        public bool Playing
        {
            get { return playing; }
            // Change handlers run only when the value actually changes, so setting the same value
            // again causes no UI work.
            set
            {
                if (this.playing != value)
                {
                    playing = value;
                    this.SafeInvokeCallback(new FormCallback(() => OnPlayingChanged()));
                }
            }
        }

        public bool Mirroring
        {
            get { return mirroring; }
            set
            {
                if (this.mirroring != value)
                {
                    mirroring = value;
                    this.SafeInvokeCallback(new FormCallback(() => OnMirroringChanged()));
                }
            }
        }

        public int DeviceWinStatus
        {
            get { return deviceWinStatus; }
            set
            {
                if (deviceWinStatus != value)
                {
                    deviceWinStatus = value;
                    this.SafeInvokeCallback(new FormCallback(() => OnDeviceWinStatusChanged()));
                }
            }
        }

        /// <summary>
        /// The setter calls OnShowScreenSizeChanged directly, with no marshalling, so it must run
        /// on the UI thread. Every assignment in this class happens inside a SafeInvokeCallback or
        /// SafeBeginInvokeCallback callback, or in a handler reached from one.
        /// </summary>
        private Size ShowScreenSize
        {
            get
            {
                return showScreenSize;
            }
            set
            {
                if (showScreenSize != value)
                {
                    showScreenSize = value;
                    OnShowScreenSizeChanged();
                }
            }
        }

        /// <summary>
        /// Current mirror type.
        /// </summary>
        public MirrorType MirroringType
        {
            get { return mirroringType; }
            private set
            {
                if (this.mirroringType != value)
                {
                    // The previous value is captured before it is overwritten, so
                    // OnMirrorTypeChanged can tell which transition took place.
                    MirrorType old = mirroringType;
                    this.mirroringType = value;
                    this.SafeInvokeCallback(new FormCallback(() => OnMirrorTypeChanged(old, mirroringType)));
                }
            }
        }

        #endregion //End of Properties

        #region Protected Methods
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Sub-forms and language items are set up only at run time. The language handler runs
            // once immediately, so menu texts and help pages are ready before it is subscribed for
            // later changes.
            if (!this.DesignMode)
            {
                CreateSubForms();

                LanguageHelper.LoadUILangItems(tsmiLang);
                OnLanguageChanged();
                LanguageHelper.LanguageChanged += OnLanguageChanged;
            }

            BindRecEvents();

            // AppConfig and LanguageHelper publish events that live independently of this form;
            // OnClosing unsubscribes both handlers again.
            AppConfig.PropertyChanged += OnAppConfigPropertyChanged;
            mainToolFrom.ButtonClick += mainToolFrom_ButtonClick;
            UpdateSubFormsBounds();

            this.LocationChanged += (s, a) => UpdateSubFormsBounds();
            this.SizeChanged += (s, a) => UpdateSubFormsBounds();

            // When a recording starts, the status form is shown and its auto-hide is switched off
            // through EnableStatusAutoShowHide, so the recording time stays visible. When
            // recording stops, auto-hide is enabled again while a stream is active.
            RecordHelper.RecordingChanged += (s, a) =>
            {
                if (RecordHelper.Recording)
                {
                    mainStatusForm.AutoShow();
                }
                EnableStatusAutoShowHide();
            };
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            // Both the license check and the update check queue their dialogs with
            // SafeBeginInvokeCallback at start. OnShown therefore goes on to show the tool forms
            // and start the cast server before any of those questions is asked.
            if (App.IsProVerion)
            {
                CheckLicense();
            }
            
            if (!this.DesignMode && App.IsProVerion)
            {
                //start check update
                CheckUpdate(false);
            }

            mainToolFrom.Show();
            mainStatusForm.Show();

            // Passing true makes a failed start show an error to the user; the start itself runs
            // on a background task.
            StartAirPlay(true);

            InitStartWebConnect();
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);

            // Re-applies the TopMosted setting each time the form is activated.
            this.TopMost = TopMosted;
        }

        protected override void WndProc(ref Message m)
        {
            switch (m.Msg)
            {
                // WM_COPYDATA is handled here and not passed to the base WndProc; every other
                // message goes to the base.
                case WinHelper.WM_COPYDATA:
                    OnWmCopyDataMsg(ref m);
                    break;
                default:
                    base.WndProc(ref m);
                    break;
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);

            // Asks for confirmation unless AppConfig.DirectExiting is set or confirmation is
            // turned off in AppConfig.AppExitConfirm; declining cancels the close and nothing
            // below runs.
            if (!AppConfig.DirectExiting && AppConfig.AppExitConfirm)
            {
                e.Cancel = !CloseActionForm.WarnForExit(this);
            }

            if (e.Cancel)
            {
                return;
            }

            // Set before anything is torn down, so library callbacks that arrive during shutdown
            // return early instead of marshalling UI work onto a closing form.
            appExiting = true;

            // Record events are unbound before StopRec, so the stop no longer triggers
            // OnRecStopped or OnRecCompleted UI updates on the closing form.
            UnBindRecEvents();
            log.Info("Rec unbinded.");
            this.Hide();
            if (RecordHelper.Recording)
            {
                StopRec(false);
            }

            try
            {
                // Only a ChromeCast mirror session is disconnected here; a WebSocket session ends
                // through UninitWebConnect below.
                if (MirroringType == MirrorType.ChromeCast)
                {
                    ChromecastLib.DisconnectAirplayMirrorEx(SessionID);
                }

                log.Info("AirPlayLib disconnected.");
                // StopAirplay takes airplayStartStopMutexObj, so it waits for a start attempt that
                // is still running. An exception in the stop is logged, and closing goes on.
                StopAirplay();
                log.Info("AirPlayLib Stopped.");
            }
            catch (Exception ex)
            {
                log.ErrorFormat("Error in closing clean, {0}", ex.Message);
            }

            UninitWebConnect();

            AppConfig.PropertyChanged -= OnAppConfigPropertyChanged;
            LanguageHelper.LanguageChanged -= OnLanguageChanged;
        }

        protected override void OnMenuButtonClicked()
        {
            base.OnMenuButtonClicked();

            // Opens the context menu directly below the title bar's menu button.
            Rectangle rc = MenuButtonBounds;
            mainMenu.Show(this, rc.X, rc.Bottom);
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            bool handled = false;
            // Escape only leaves full screen. Every other key returns false without going to the
            // base implementation.
            if (keyData == Keys.Escape && FullScreened)
            {
                FullScreened = false;
                handled = true;
            }

            return handled;
        }

        protected override void OnFullScreenedChanged()
        {
            base.OnFullScreenedChanged();

            // In full screen the tool and status forms are auto-hidden; CheckFullScreenShowTopDown
            // brings them back when the mouse nears the top or bottom edge.
            CheckToolStatusShow();

            // The full-screen button is shown only while full-screened, where clicking it leaves
            // full screen (see OnBtnFullScreenClick).
            mainToolFrom.ShowButton(MainToolForm.BtnIDFullScreen, FullScreened);

            // Leaving full screen re-sizes the window to fit the current stream; entering it
            // leaves sizing to pnlContent_SizeChanged.
            if (!FullScreened)
            {
                UpdateWindowLayout();
            }

            mainToolFrom.UpdateToolButtonImages(Playing || Mirroring, MainToolForm.BtnIDFullScreen);
            mainToolFrom.UpdateLayout();

            // Dragging picView moves the window, which has no meaning in full screen.
            picView.EnableMouseMoving = !FullScreened;
        }
        #endregion //End of Protected Methods

        #region Event handler
        private void picView_MouseMove(object sender, MouseEventArgs e)
        {
            if (FullScreened)
            {
                CheckFullScreenShowTopDown(e.Y);
            }
        }

        private void pnlContent_MouseMove(object sender, MouseEventArgs e)
        {
            if (FullScreened)
            {
                CheckFullScreenShowTopDown(e.Y);
            }
        }

        private void mainToolFrom_ButtonClick(int buttonID)
        {
            switch (buttonID)
            {
                case MainToolForm.BtnIDRecord:
                    OnBtnRecordClick();
                    break;
                case MainToolForm.BtnIDFullScreen:
                    OnBtnFullScreenClick();
                    break;
                case MainToolForm.BtnIDScreenCap:
                    OnBtnScreenshotClick();
                    break;
                case MainToolForm.BtnIDOpenFolder:
                    OnBtnOpenFolderClick();
                    break;
                case MainToolForm.BtnIDDisMirror:
                    OnBtnDisConnectMirrorClick();
                    break;
                // The show-info button has no action.
                case MainToolForm.BtnIDShowInfo:
                    break;
            }
        }

        private void OnBtnFullScreenClick()
        {
            if (this.FullScreened)
            {
                this.FullScreened = false;
            }
        }

        private void OnBtnRecordClick()
        {
            // The record button is disabled while the toggle runs. If a recording is now active it
            // stays disabled until OnRecStart, OnRecStopped or OnRecError enables it again.
            mainToolFrom.EnableButton(MainToolForm.BtnIDRecord, false);
            // Clears the status text before the toggle, so a failed start does not leave an
            // earlier label showing.
            mainStatusForm.SetRecStatus("");
            if (RecordHelper.Recording)
            {
                StopRec(false);
            }
            else
            {
                StartRec();
            }

            if (!RecordHelper.Recording)
            {
                mainToolFrom.EnableButton(MainToolForm.BtnIDRecord, true);
            }
        }

        private void OnBtnOpenFolderClick()
        {
            FileManager.OpenUrl(AppConfig.OutputAutoSaveDir);
        }

        private void OnBtnScreenshotClick()
        {
            // An unregistered copy shows the trial reminder, and the screenshot is still taken
            // after it.
            if (!RegisterMgr.IsRegistered)
            {
                TrialReminderFormNew.WarnTrial(this);
            }

            string filePath = ScreenshotHelper.GetOutputFilePath();
            // Captures picView's window as a bitmap of the control's size and saves it in BMP
            // format, whatever extension the output path has. A null capture saves nothing.
            using (Bitmap bmp = ScreenshotHelper.GetWindowImage(picView.Handle, picView.Size))
            {
                if (bmp != null)
                {
                    try
                    {
                        bmp.Save(filePath, ImageFormat.Bmp);
                        FileDirectoryHelper.OpenDirectory(AppConfig.OutputAutoSaveDir, filePath);
                    }
                    catch (Exception ex)
                    {
                        log.Error("Failed in saving win bmp, " + ex.Message);
                    }
                }
            }
        }

        private void OnBtnDisConnectMirrorClick()
        {
            // Runs on a background task so the library disconnect calls do not block the UI; the
            // UI itself is reset later through the connect-info callbacks or WebConnect events.
            Task.Factory.StartNew(() =>
            {
                StopRec(false);
                if (RecordHelper.Recording)
                {
                    StopRec(false);
                }
                // A ChromeCast session can be mirroring, playing or both, so each active kind is
                // disconnected separately.
                if (MirroringType == MirrorType.ChromeCast)
                {
                    if (Mirroring)
                    {
                        ChromecastLib.DisconnectAirplayMirrorEx(SessionID);
                    }

                    if (Playing)
                    {
                        ChromecastLib.DisconnectAirplayEx();
                    }
                }
                else if (MirroringType == MirrorType.WebSocket)
                {
                    WebConnect.DisConnect();
                }
            });
        }

        private void pnlContent_SizeChanged(object sender, EventArgs e)
        {
            UpdateSubFormsBounds();

            // Layout is suspended so that resizing the browsers and picView causes a single layout
            // pass. UpdateBrowserBounds first sets picView to fill the panel, and
            // UpdatePicViewLayout then fits it to the stream's aspect ratio.
            pnlContent.SuspendLayout();

            UpdateBrowserBounds();
            UpdatePicViewLayout();

            pnlContent.ResumeLayout();
        }

        private void pnlContent_DoubleClick(object sender, EventArgs e)
        {
            // Double-click toggles full screen only while something is being shown; over the help
            // pages it does nothing.
            if (Playing || Mirroring)
            {
                FullScreened = !FullScreened;
            }
        }

        private void picView_DoubleClick(object sender, EventArgs e)
        {
            if (Playing || Mirroring)
            {
                FullScreened = !FullScreened;
            }
        }

        private void tsmiOptions_Click(object sender, EventArgs e)
        {
            OptionsForm.ShowForm(this);
        }

        private void tsmiRegister_Click(object sender, EventArgs e)
        {
            RegisterForm.ShowForm(this);
        }

        private void tsmiCheckUpdate_Click(object sender, EventArgs e)
        {
            CheckUpdate(true);
        }

        private void mainMenu_Opening(object sender, CancelEventArgs e)
        {
            // Recomputed on every opening, so changes in account use or registration take effect
            // without restarting.
            tsmiRegister.Visible = App.IsProVerion && !Account.UseAccount && !Program.StartedByUnlimited;
            tsmiLang.Visible = !App.IsSaasCN && !Program.StartedByUnlimited;
        }

        private void tsmiTechSupport_Click(object sender, EventArgs e)
        {
            FileManager.OpenUrl(Urls.Support);
        }

        private void tsmiFeedback_Click(object sender, EventArgs e)
        {
            ShowFeedback();
        }

        private void tsmiForum_Click(object sender, EventArgs e)
        {
            FileManager.OpenUrl(Urls.Forum);
        }

        private void tsmiTutorial_Click(object sender, EventArgs e)
        {
            FileManager.OpenUrl(Urls.FAQ);
        }

        private void tsmiAbout_Click(object sender, EventArgs e)
        {
            AboutForm.ShowForm(this);
        }

        private void picView_VisibleChanged(object sender, EventArgs e)
        {
            // picView and the help browsers share the panel. When the picture is shown both
            // browsers are hidden; when it is hidden, online help is shown if it is still valid
            // and local help otherwise.
            if (picView.Visible)
            {
                browserLocal.Visible = browserMain.Visible = false;
            }
            else
            {
                browserMain.Visible = onlineHelpValid;
                browserLocal.Visible = !browserMain.Visible;
                UpdateBrowserBounds();
            }
        }

        private void browserMain_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            try
            {
                UpdateBrowserBounds();

                if (DpiHelper.Scaled)
                {
                    // The browser zoom is the product of both DPI scale factors as a percentage,
                    // clamped to 100–400. For example, 1.25 × 1.25 × 100 = 156.25 gives 156, and
                    // 1.5 × 1.5 gives 225.
                    int zoomValue = (int)(DpiHelper.DpiScaleFactorX * DpiHelper.DpiScaleFactorY * 100.0f);
                    zoomValue = zoomValue < 100 ? 100 : zoomValue > 400 ? 400 : zoomValue;

                    try
                    {
                        browserMain.Zoom(zoomValue);
                    }
                    catch (Exception ex)
                    {
                        log.Warn("Error in zooming: " + ex.Message);
                    }
                }

                // If the online page could not be reached, online help is marked invalid for the
                // rest of the run and local help takes its place, unless a stream is showing.
                if (Urls.IsUnconnectedUrl(browserMain.Document.Url.ToString()))
                {
                    log.Warn("Can not connect to main help webpage.");
                    browserMain.Visible = false;
                    onlineHelpValid = false;
                    browserLocal.Visible = localHelpValid && !picView.Visible;
                }
                else if (browserMain.DocumentText.Length > 20)
                {
                    StringHelper.UpdateFixAirPlayUrl(browserMain.DocumentText);
                    browserMain.Visible = !picView.Visible;
                    browserLocal.Visible = false;
                }
            }
            catch (Exception ex)
            {
                log.Warn("Error: " + ex.Message);
            }
        }

        private void browserLocal_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            if (Urls.IsUnconnectedUrl(browserLocal.Document.Url.ToString()))
            {
                log.Warn("Can not connect to local help webpage.");
                // An unreachable local page marks local help invalid, so the assignment below
                // always hides browserLocal.
                localHelpValid = false;
                browserLocal.Visible = localHelpValid && !picView.Visible;
            }
            else if(DpiHelper.Scaled)
            {
                // Same zoom rule as browserMain, but here an exception from Zoom is not caught.
                int zoomValue = (int)(DpiHelper.DpiScaleFactorX * DpiHelper.DpiScaleFactorY * 100.0f);
                zoomValue = zoomValue < 100 ? 100 : zoomValue > 400 ? 400 : zoomValue;
                browserLocal.Zoom(zoomValue);
            }
        }

        private void browserMain_NewWindow(object sender, CancelEventArgs e)
        {
            try
            {
                // The pop-up window is cancelled, and the link under the active element is opened
                // through FileManager.OpenUrl instead. If reading the href or opening it throws,
                // the browser is allowed to open its own window.
                e.Cancel = true;
                FileManager.OpenUrl(browserMain.Document.ActiveElement.GetAttribute("href"));
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
                e.Cancel = false;
            }
        }

        private void browserLocal_NewWindow(object sender, CancelEventArgs e)
        {
            try
            {
                e.Cancel = true;
                FileManager.OpenUrl(browserLocal.Document.ActiveElement.GetAttribute("href"));
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
                e.Cancel = false;
            }
        }

        private void picView_MouseDownMovingBegin(object sender, EventArgs e)
        {
            if (!FullScreened)
            {
                // Dragging is ignored in full screen; otherwise the start location is stored for
                // picView_MouseDownMoving.
                movingStartPos = this.Location;
            }
        }

        private void picView_MouseDownMoving(object sender, EventArgs e)
        {
            if (!FullScreened)
            {
                this.Location = picView.CaculatePos(movingStartPos);
            }
        }

        private void picView_MouseEnter(object sender, EventArgs e)
        {
            if (!FullScreened)
            {
                // While streaming in a window, entering the picture brings up both the tool and
                // the status forms; CheckToolStatusShow hides them again once the cursor leaves
                // the panel.
                if (Playing || Mirroring)
                {
                    mainToolFrom.AutoShow();
                    mainStatusForm.AutoShow();
                }
            }
        }

        private void picView_MouseLeave(object sender, EventArgs e)
        {
            CheckToolStatusShow();
        }
        #endregion
        #region Airplay methods
        private void StartAirPlay(bool needNotifyFailed)
        {
            // Runs the whole start sequence on a background task while holding the start/stop
            // lock, and reports failure back on the UI thread.
            Task.Factory.StartNew(() =>
            {
                lock (this.airplayStartStopMutexObj)
                {
                    // Return code 0 means the server started and WebConnect is told so. Non-zero
                    // codes fall through to the recovery and failure steps below.
                    int ret = InterStartAirPlay();
                    if (ret == 0)
                    {
                        WebConnect.NotifyCastServerStarted(true);
                        return;
                    }
                    if (ret == (int)ChromecastLib.StartRetCode.ErrorCode_StartMiracastServerFail)
                    {
                        log.Warn("Failed to start miracast server");
                    }

                    // When the library reports its required service as not running, and the
                    // service ChromecastLib.BonjourService is installed and the process runs as
                    // administrator, the service is started and the server start is retried once.
                    if (ret == (int)ChromecastLib.StartRetCode.ErrorCode_AppleServiceNotRunning)
                    {
                        if (ServiceHelper.HasService(ChromecastLib.BonjourService) && ServiceHelper.IsAdministratorRun())
                        {
                            log.Info("Bonjour service installed and is adminstator, trying start it autoly...");
                            string error;
                            bool succeeded = ServiceHelper.StartService(ChromecastLib.BonjourService, out error);
                            if (succeeded)
                            {
                                log.Info("Bonjour service stated, trying start airplay...");
                                ret = InterStartAirPlay();
                            }
                            else
                            {
                                log.ErrorFormat("Failed to start airplay after Bonjour started, {0}, {1}.", ret, error);
                            }
                        }
                    }

                    if (ret == 0)
                    {
                        WebConnect.NotifyCastServerStarted(true);
                        return;
                    }

                    // After a failed start the server is stopped, so that no partly started state
                    // remains before the failure is reported.
                    try
                    {
                        ChromecastLib.StopAirplayEx();
                        log.Error("Airplay stopped.");
                    }
                    catch (Exception ex)
                    {
                        log.Error("Error in stopping airplay: " + ex.Message);
                    }

                    // ret is captured from the last attempt, so the failure report receives the
                    // retry's code when a retry ran.
                    this.SafeInvokeCallback(new FormCallback(() =>
                    {
                        this.OnAirPlayStartFailed(ret, needNotifyFailed);
                    }));
                }
            });
        }

        private void StopAirplay()
        {
            lock (this.airplayStartStopMutexObj)
            {
                ChromecastLib.StopAirplayEx();
            }
        }

        private int InterStartAirPlay()
        {
            // New delegates are created on each start and replace those held in the fields;
            // ChromecastLib receives these new instances.
            this.pfCallBackWindowStatus = new CallBackReportWindowChange(OnAirplayReportWindowChange);
            this.pfCallBackConnectInfo = new CallBackReprotConnectInfo(OnAirplayReprotConnectInfo);
            this.pfCallBackWindowPixel = new CallBackWindowPixel(GetWindowPixel);
            this.pfCallBackAllowBlack = new CallBackAllowBlack(OnCallBackAllowBlack);
            this.pfCallBackGetParentWindow = new CallBackGetParentWindow(OnCallBackGetParentWindow);
            this.pfCallBackCheckWindowExist = new CallBackCheckWindowExist(OnCallBackCheckWindowExist);
            try
            {
                // The parent window is set before the start, so the library renders into picView.
                ChromecastLib.SetWindowsParentHandleEx(hShowWinHandle);
                int startRet = ChromecastLib.StartAirplayEx(AirPlayHelper.AirPlaySvrName, Config.SvrLogFile,
                    this.pfCallBackWindowStatus, null,
                    this.pfCallBackConnectInfo,
                    this.pfCallBackWindowPixel, null,
                    this.pfCallBackAllowBlack,
                    this.pfCallBackGetParentWindow,
                    this.pfCallBackCheckWindowExist);
                log.Info("Start airplay ret: " + startRet);
                return startRet;
            }
            catch (Exception ex)
            {
                log.Info("Start airplay error: " + ex.Message);
            }

            // An exception during start is reported as -1, which OnAirPlayStartFailed treats as a
            // generic failure and shows with that code.
            return -1;
        }

        private void OnAirPlayStartFailed(int reason, bool needNotifyFailed)
        {
            if (reason == 0)
            {
                return;
            }

            // A caller that passes false only tells WebConnect the server is not running, with no
            // dialog.
            if (!needNotifyFailed)
            {
                WebConnect.NotifyCastServerStarted(false);
                return;
            }

            // Any code other than "service not running" shows an error box with the localized text
            // and the numeric code, for example the line "-1" after an exception.
            if (reason != (int)ChromecastLib.StartRetCode.ErrorCode_AppleServiceNotRunning)
            {
                var message = string.Format("{0}\n{1}", Lang.Get("FailStartAirPlaySvr"), reason);
                MessageBoxForm.Show(this, message, App.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
                WebConnect.NotifyCastServerStarted(false);
            }
            else
            {
                // For the "service not running" case a dedicated dialog is shown, and then one
                // more start is tried on a background task. WebConnect is told whether that
                // attempt succeeded. This retry does not take airplayStartStopMutexObj.
                ServiceStartFailedForm.Show(this, ServiceStartFailedForm.FailureReason.AppleServiceNotRunning);
                Task.Factory.StartNew(() =>
                {
                    log.Info("Trying to restart...");
                    int ret = InterStartAirPlay();
                    if (ret == 0)
                    {
                        log.InfoFormat("Restart {0}.", "succeeded");
                    }
                    else
                    {
                        log.InfoFormat("Restart {0}.", "failed");
                    }
                    WebConnect.NotifyCastServerStarted(ret == 0);
                });
            }
        }

        private void OnAirplayReportWindowChange(ref WindowShowStruct winShowStruct, ulong id)
        {
            // Set before the exit check, so a report arriving during shutdown still counts as a
            // received image.
            firstImageGot = true;

            if (appExiting)
            {
                return;
            }

            // The ref parameter is copied into a local because C# lambdas cannot capture ref
            // parameters; the copy is what the queued UI callback reads.
            WindowShowStruct wss = winShowStruct;
            log.InfoFormat("Window state: {0}, {1}, {2}", DescHelper.GetWindowStatusDesc(wss.eWindowStatus), wss.iScreenW, wss.iScreenH);
            // The UI is updated only when the reported screen size differs from the current one.
            // DeviceWinStatus is therefore refreshed on size changes, such as a rotation from
            // 1080×1920 to 1920×1080, which also stops any running recording through
            // OnDeviceWinStatusChanged.
            if (ShowScreenSize.Width != wss.iScreenW || ShowScreenSize.Height != wss.iScreenH)
            {
                this.SafeInvokeCallback(new FormCallback(() =>
                {
                    this.DeviceWinStatus = wss.eWindowStatus;
                    this.ShowScreenSize = new Size((int)wss.iScreenW, (int)wss.iScreenH);
                    browserLocal.Visible = browserMain.Visible = false;
                    picView.Visible = true;
                }));
            }
        }

        private int OnCallBackAllowBlack()
        {
            // Returns 1 when AppConfig.AppAllBalck is set and 0 otherwise.
            if (!AppConfig.AppAllBalck)
            {
                return 0;
            }

            return 1;
        }

        private int OnCallBackGetParentWindow(UInt64 uniqueid)
        {
            // Hands the library the same picView handle given to SetWindowsParentHandleEx, cast to
            // int, whatever id is passed.
            return (int)hShowWinHandle;
        }

        private int OnCallBackCheckWindowExist(UInt64 uniqueid)
        {
            // Reports the window as existing for every id.
            return 1;
        }

        private int OnAirplayReprotConnectInfo(ref ConnectStatusStruct connectStatusStruct, ulong id)
        {
            if (appExiting)
            {
                return 0;
            }

            // While a session of any mirror type is active, every report except a disconnect is
            // refused with 0, so a second connection cannot take over the picture. Disconnect
            // reports still go through, so the current session can end.
            if (this.MirroringType != CommLib.MirrorType.None && connectStatusStruct.eConnectStatus != (int)CONNECT_STATUS.CST_DISCONNECTED)
            {
                log.InfoFormat("Chromecast connection refused for already connected.");
                return 0;
            }

            ConnectStatusStruct css = connectStatusStruct;
            // The device address arrives as a UTF-16 string pointer and is read only when
            // non-null, so an earlier address is kept otherwise.
            if (connectStatusStruct.pIP != IntPtr.Zero)
            {
                deviceIP = Marshal.PtrToStringUni(connectStatusStruct.pIP);
            }

            log.InfoFormat("Type: {0}, status: {1}.",
                DescHelper.GetConnectTypeDesc(css.iConnectType),
                DescHelper.GetConnectStatusDesc(css.eConnectStatus));

            // Queued with SafeBeginInvokeCallback, so the library callback returns 1 (accepted)
            // without waiting for the UI update.
            SafeBeginInvokeCallback(new FormCallback(() =>
            {
                OnDeviceConnectInfoChanged(css.iConnectType, css.eConnectStatus, id);
            }));

            return 1;
        }

        private WindowPixel GetWindowPixel()
        {
            // Only the exact value "1080P" selects 1080p; any other or missing setting gives 720p.
            if (AppConfig.AppViewQuality == "1080P")
            {
                return WindowPixel.TYPE_1080P;
            }

            return WindowPixel.TYPE_720P;
        }
        #endregion //End of Airplay methods

        #region Web methods
        private void InitStartWebConnect()
        {
            // Handlers are attached before the data socket is enabled, and UninitWebConnect tears
            // them down in the reverse order, disabling the socket before detaching.
            WebConnect.StartListening();
            WebConnect.WebImageReceived += WebConnect_WebImageReceived;
            WebConnect.WebDataConnected += WebConnect_WebDataConnected;
            WebConnect.WebDataDisConnected += WebConnect_WebDataDisConnected;
            WebConnect.AndroidAppInfoUpdated += WebConnect_AndroidAppInfoUpdated;
            WebConnect.DataSocketDisabled = false;
        }

        private void UninitWebConnect()
        {
            WebConnect.DataSocketDisabled = true;
            WebConnect.WebImageReceived -= WebConnect_WebImageReceived;
            WebConnect.WebDataConnected -= WebConnect_WebDataConnected;
            WebConnect.WebDataDisConnected -= WebConnect_WebDataDisConnected;
            WebConnect.AndroidAppInfoUpdated -= WebConnect_AndroidAppInfoUpdated;
            WebConnect.StopAll();
        }

        private void WebConnect_AndroidAppInfoUpdated(object sender, EventArgs e)
        {
        }

        private void WebConnect_WebDataDisConnected(object sender, EventArgs e)
        {
            // Only a WebSocket session is ended here. Setting MirroringType to None runs
            // OnMirrorTypeChanged, which clears Mirroring and Playing and resumes listening.
            if (MirroringType == MirrorType.WebSocket)
            {
                ChromecastLib.QuitSDLContextEx(SessionID);
                SessionID = INVALID_SESSION_ID;
                MirroringType = MirrorType.None;
            }
        }

        private void WebConnect_WebDataConnected(object sender, EventArgs e)
        {
            // A connection that arrives while any session is active is ignored, leaving the
            // current owner in place.
            if (MirroringType != MirrorType.None)
            {
                return;
            }

            var webMiraData = sender as WebMiraData;
            // The session id comes from the sender when it is a WebMiraData; any other sender
            // leaves the invalid id.
            SessionID = webMiraData?.SessionID ?? INVALID_SESSION_ID;
            MirroringType = MirrorType.WebSocket;

            this.SafeInvokeCallback(new FormCallback(() =>
            {
                this.Mirroring = true;
                // Any existing rendering context for this session is discarded;
                // WebConnect_WebImageReceived creates a new one from the first frame that carries
                // UpdateSize.
                ChromecastLib.QuitSDLContextEx(SessionID);
            }));
        }

        private void WebConnect_WebImageReceived(object sender, WebImageReceivedEventArgs args)
        {
            // Frames are dropped unless the WebSocket source owns the session, and an event with
            // neither a frame pointer nor an image is dropped as well.
            if (MirroringType != MirrorType.WebSocket)
            {
                return;
            }

            if (args.FramePtr == IntPtr.Zero && args.Image == null)
                return;

            if (!firstImageGot)
            {
                log.Info("Got first image.");
                firstImageGot = true;
            }

            // Two delivery paths exist. Raw frame data is rendered by ChromecastLib into picView,
            // while decoded images are assigned to picView.Image on the UI thread.
            if (args.FramePtr != IntPtr.Zero)
            {
                // On a size change the old rendering context is closed, and the UI switches to the
                // picture and re-lays out for the new size. A running recording is stopped with
                // auto restart, and a new context is created from this frame at the new size.
                if (args.UpdateSize)
                {
                    log.Debug("Need update size for frame data.");
                    ChromecastLib.QuitSDLContextEx(SessionID);

                    this.SafeInvokeCallback(new FormCallback(() =>
                    {
                        browserLocal.Visible = browserMain.Visible = false;
                        picView.Visible = true;
                        this.ShowScreenSize = args.NewSize;
                        if (RecordHelper.Recording)
                        {
                            this.StopRec(true);
                        }
                    }));

                    ChromecastLib.InitSDLContextEx(args.NewSize.Width, args.NewSize.Height, args.FramePtr, args.FrameSize, SessionID);
                }

                if (!args.UpdateSize)
                {
                    ChromecastLib.UpdateSDLWindowEx(args.FramePtr, args.FrameSize, SessionID);
                }

                // This handler frees the unmanaged frame buffer once the library call returns, and
                // clears the pointer so it is not freed again.
                Marshal.FreeHGlobal(args.FramePtr);
                args.FramePtr = IntPtr.Zero;
            }
            else
            {
                this.SafeInvokeCallback(new FormCallback(() =>
                {
                    browserLocal.Visible = browserMain.Visible = false;
                    picView.Visible = true;

                    if (args.UpdateSize)
                    {
                        log.Debug("Need update size for image data.");
                        this.ShowScreenSize = args.NewSize;
                    }

                    if (RecordHelper.Recording)
                    {
                        // A running recording is restarted only when the image size changed;
                        // same-size images leave it running.
                        if (args.UpdateSize)
                        {
                            this.StopRec(true);
                        }
                    }

                    if (args.Image != null)
                    {
                        picView.Image = args.Image;
                    }
                }));
            }
        }
        #endregion //End of Web methods

        #region Rec methods
        private void BindRecEvents()
        {
            // Rec publishes these as static events. They are subscribed in OnLoad and removed in
            // OnClosing, so recording callbacks stop reaching the form once it starts closing.
            Zenvitor.Utils.Record.Rec.onStart += OnRecStart;
            Zenvitor.Utils.Record.Rec.onError += OnRecError;
            Zenvitor.Utils.Record.Rec.onRecording += OnRecRecording;
            Zenvitor.Utils.Record.Rec.onStopped += OnRecStopped;
            Zenvitor.Utils.Record.Rec.onProcessing += OnRecProcessing;
            Zenvitor.Utils.Record.Rec.onCompleted += OnRecCompleted;
        }

        private void UnBindRecEvents()
        {
            Zenvitor.Utils.Record.Rec.onStart -= OnRecStart;
            Zenvitor.Utils.Record.Rec.onError -= OnRecError;
            Zenvitor.Utils.Record.Rec.onRecording -= OnRecRecording;
            Zenvitor.Utils.Record.Rec.onStopped -= OnRecStopped;
            Zenvitor.Utils.Record.Rec.onProcessing -= OnRecProcessing;
            Zenvitor.Utils.Record.Rec.onCompleted -= OnRecCompleted;
        }

        private void OnRecStart(string sessionID)
        {
            this.SafeInvokeCallback(new FormCallback(() =>
            {
                mainToolFrom.SetButtonTooltipText(MainToolForm.BtnIDRecord, Lang.Get("StopRecording"));
                mainToolFrom.UpdateToolButtonImages(Playing || Mirroring, MainToolForm.BtnIDRecord);
                mainToolFrom.EnableButton(MainToolForm.BtnIDRecord, true);
                mainStatusForm.SetRecStatus(Lang.Get("Recording"));
                mainStatusForm.ShowRecIndicator(true);
            }
            ));
        }

        private void OnRecError(string sessionID, Zenvitor.Utils.Record.enumErrorCode erroCode, string message)
        {
            this.SafeInvokeCallback(new FormCallback(() =>
            {
                mainToolFrom.SetButtonTooltipText(MainToolForm.BtnIDRecord, Lang.Get("StartRecording"));
                mainToolFrom.UpdateToolButtonImages(Playing || Mirroring, MainToolForm.BtnIDRecord);
                // After an error the record button is re-enabled only for mirroring without
                // picture play, the same condition StartRec requires.
                mainToolFrom.EnableButton(MainToolForm.BtnIDRecord, Mirroring && !Playing);
                mainStatusForm.SetRecStatus(Lang.Get("Ready"));
                mainStatusForm.ShowRecIndicator(false);
                ShowErrorMessage(erroCode, message);
            }));
        }

        private void OnRecRecording(string sessionID, long millisecond, long dataSize)
        {
            this.SafeInvokeCallback(new FormCallback(() =>
            {
                // Elapsed time is passed in whole seconds, so 65,500 ms is formatted as 65
                // seconds.
                string recLabel = string.Format("{0}:{1}"
                    , Lang.Get("Recording")
                    , TimeHelper.SecondToFormattedTime(millisecond / 1000));

                mainStatusForm.SetRecStatus(recLabel);
            }));
        }

        private void OnRecStopped(string sessionID, Zenvitor.Utils.Record.enumRecStopType stopType, string outputFile)
        {
            this.SafeInvokeCallback(new FormCallback(() =>
            {
                // Tells the library recording has ended for the session, in addition to the
                // SetRecordingEx(0) call already made in StopRec.
                ChromecastLib.SetRecordingEx(0, SessionID);
                mainToolFrom.SetButtonTooltipText(MainToolForm.BtnIDRecord, Lang.Get("StartRecording"));
                mainToolFrom.UpdateToolButtonImages(Playing || Mirroring, MainToolForm.BtnIDRecord);
                mainToolFrom.EnableButton(MainToolForm.BtnIDRecord, Mirroring && !Playing);
                mainStatusForm.SetRecStatus("");
                mainStatusForm.ShowRecIndicator(false);
            }));
        }

        private void OnRecProcessing(string sessionID, int percent, string videoFile, string audioFile, string outputFile)
        {
            // Progress is shown only when no new recording is running, so the running recording's
            // time label is not overwritten by the previous file's processing.
            if (!RecordHelper.Recording)
            {
                this.SafeInvokeCallback(new FormCallback(() =>
                {
                    string message = Lang.Get("Processing");
                    mainStatusForm.SetRecStatus(message + " " + percent + "%");
                }));
            }
        }

        private void OnRecCompleted(string sessionID, Zenvitor.Utils.Record.MediaInfo mi)
        {
            if (!RecordHelper.Recording)
            {
                this.SafeInvokeCallback(new FormCallback(() =>
                {
                    mainStatusForm.SetRecStatus(Lang.Get("Ready"));
                }));
            }

            // Set by StopRec(true) after a size or rotation change, so the completed file is
            // followed directly by a new recording. Otherwise the output folder is opened if
            // AppConfig.RecOpenFolderOnFinish asks for it.
            if (AutoStartRecWhenStopped)
            {
                log.Info("Auto starting rec...");
                StartRec();
            }
            else if (AppConfig.RecOpenFolderOnFinish
                && !RecordHelper.Recording && mi != null)
            {
                string dir, name;
                FileDirectoryHelper.GetFileDirAndName(mi.FileName, out dir, out name);
                if (!string.IsNullOrEmpty(dir))
                {
                    FileDirectoryHelper.OpenDirectory(dir, mi.FileName);
                }
            }
        }

        private void StartRec()
        {
            // Recording is possible only while mirroring without picture play. An unregistered
            // copy gets the trial reminder and still goes on.
            if (!Mirroring || Playing)
            {
                return;
            }
            if (!RegisterMgr.IsRegistered)
            {
                TrialReminderFormNew.WarnTrial(this);
            }
            if (MirroringType == MirrorType.None)
            {
                return;
            }

            // The auto-restart flag is cleared so that this recording, when it finishes, does not
            // start another one unless StopRec(true) sets the flag again.
            AutoStartRecWhenStopped = false;
            RecordHelper.StartRecording(this.SessionID);
            ChromecastLib.SetRecordingEx(1, SessionID);
        }

        private void StopRec(bool autoStartRec)
        {
            AutoStartRecWhenStopped = autoStartRec;
            // The library is always told that recording is off. StopRecording is called only while
            // recording and not already stopping, so a second call during a stop does not issue
            // another stop.
            ChromecastLib.SetRecordingEx(0, SessionID);
            if (RecordHelper.Recording && !RecordHelper.Stopping)
            {
                RecordHelper.StopRecording();
            }
        }

        private Bitmap GetCurrentBitmap()
        {
            try
            {
                // The library writes the current picture to a temporary file, which is loaded into
                // a Bitmap. GDI+ keeps that file open until the returned bitmap is disposed, and
                // any failure returns null.
                string tmpFilePath = ScreenshotHelper.GetTempFilePath();
                if (!string.IsNullOrEmpty(tmpFilePath) &&
                    ChromecastLib.GetCurrentWindowsPictureEx(tmpFilePath))
                {
                    return new Bitmap(tmpFilePath);
                }
            }
            catch (Exception ex)
            {
                log.Error("Failed in getting current bitmap, " + ex.Message);
            }

            return null;
        }
        #endregion //End of Rec methods

        #region General methods
        private void OnAppConfigPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "AppViewQuality":
                    // A quality change is acted on only during an active stream. The user is asked
                    // to reconnect, and on Yes both the picture and the mirror connection are
                    // dropped so that the next connection reads the new value through
                    // GetWindowPixel.
                    if (Playing || Mirroring)
                    {
                        if (MessageBoxForm.Show(this, Lang.Get("DisplayQualityReconnect"), "", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                        {
                            if (Playing)
                            {
                                ChromecastLib.DisconnectAirplayEx();
                            }

                            if (Mirroring)
                            {
                                ChromecastLib.DisconnectAirplayMirrorEx(SessionID);
                            }                        
                        }
                    }
                    break;
            }
        }

        private void OnDeviceConnectInfoChanged(int type, int status, ulong id)
        {
            this.connectionType = type;
            this.connectionStatus = status;

            // Picture play counts as active for any status except disconnected, so "connecting"
            // already sets Playing. Mirroring counts only once fully connected.
            if (type == (int)AIRPLAY_CONNECT_TYPE.ACT_RECV_PICTURE)
            {
                this.Playing = status != (int)CONNECT_STATUS.CST_DISCONNECTED;
            }
            else if (type == (int)AIRPLAY_CONNECT_TYPE.ACT_RECV_VEDIO)
            {
                this.Mirroring = status == (int)CONNECT_STATUS.CST_CONNECTED;
            }

            // Any active stream claims the ChromeCast mirror type and takes the library's id as
            // SessionID.
            if (Mirroring || Playing)
            {
                MirroringType = MirrorType.ChromeCast;
                SessionID = id;
            }

            // With nothing active, the image flag and screen size are reset and the window returns
            // to its default size. The mirror type is cleared only when it was ChromeCast, so a
            // WebSocket session is not ended by these reports.
            if (!Mirroring && !Playing)
            {
                this.firstImageGot = false;
                if (MirroringType == MirrorType.ChromeCast)
                {
                    MirroringType = MirrorType.None;
                }
                this.ShowScreenSize = Size.Empty;

                UpdateWindowLayout();
            }

            UpdateConnectionStatus();
        }

        private void OnPlayingChanged()
        {
            // Losing picture play stops a running recording.
            if (RecordHelper.Recording && !Playing)
            {
                StopRec(false);
            }

            // Recording is enabled only for mirroring without picture play, while screenshot and
            // disconnect are enabled for either.
            mainToolFrom.EnableButton(MainToolForm.BtnIDRecord, Mirroring && !Playing);          
            mainToolFrom.EnableButton(MainToolForm.BtnIDScreenCap, Mirroring || Playing);
            mainToolFrom.EnableButton(MainToolForm.BtnIDDisMirror, Mirroring || Playing);

            // Full screen and topmost are applied only when playback starts, never undone when it
            // stops.
            if (Playing)
            {
                if (AppConfig.AppFullscreenOnShow)
                {
                    FullScreened = true;
                }

                if (AppConfig.AppTopmostOnShow)
                {
                    TopMosted = true;
                }
            }

            mainToolFrom.DarkStyle = Playing || Mirroring;
            mainToolFrom.UpdateToolButtonImages(Playing || Mirroring);

            mainStatusForm.DarkStyle = Playing || Mirroring;
            mainStatusForm.ShowTopLine = !Playing && !Mirroring;
            mainToolFrom.EnableAutoShowHide = Playing || Mirroring;
            EnableStatusAutoShowHide();
            CheckToolStatusShow();

            // picView is shown exactly while a stream is active, and showing it hides both help
            // browsers.
            picView.Visible = Mirroring || Playing;
            if (picView.Visible)
            {
                browserMain.Visible = browserLocal.Visible = false;
            }
        }

        private void OnMirroringChanged()
        {
            mainToolFrom.EnableButton(MainToolForm.BtnIDScreenCap, Mirroring || Playing);
            mainToolFrom.EnableButton(MainToolForm.BtnIDDisMirror, Mirroring || Playing);

            // Losing the mirror stops a running recording.
            if (RecordHelper.Recording && !Mirroring)
            {
                StopRec(false);
            }

            mainToolFrom.EnableButton(MainToolForm.BtnIDRecord, Mirroring && !Playing);

            if (Mirroring)
            {
                if (AppConfig.AppFullscreenOnShow)
                {
                    FullScreened = true;
                }

                if (AppConfig.AppTopmostOnShow)
                {
                    TopMosted = true;
                }
            }

            mainToolFrom.DarkStyle = Playing || Mirroring;
            mainToolFrom.UpdateToolButtonImages(Playing || Mirroring);
            mainStatusForm.DarkStyle = Playing || Mirroring;
            mainStatusForm.ShowTopLine = !Playing && !Mirroring;
            mainToolFrom.EnableAutoShowHide = Playing || Mirroring;
            EnableStatusAutoShowHide();
            CheckToolStatusShow();

            picView.Visible = Mirroring || Playing;
            if (picView.Visible)
            {
                browserMain.Visible = browserLocal.Visible = false;
                // The previous frame is cleared and redrawn, so a new mirror session does not
                // briefly show the last picture.
                picView.Image = null;
                picView.Refresh();
            }
        }

        private void OnMirrorTypeChanged(MirrorType oldType, MirrorType newType)
        {
            if (oldType == newType)
            {
                return;
            }

            picView.Image = null;
            this.firstImageGot = false;

            // Any active source suspends WebConnect listening and disables its data socket, so no
            // second source can connect. Returning to None re-enables both and resets the session,
            // flags, size and window layout.
            if (newType != MirrorType.None)
            {
                WebConnect.DataSocketDisabled = true;
                WebConnect.SuspendListening();
                browserLocal.Visible = browserMain.Visible = false;
            }
            else
            {
                this.SessionID = INVALID_SESSION_ID;
                WebConnect.DataSocketDisabled = false;
                WebConnect.ResumeListening();
                this.Mirroring = this.Playing = false;
                this.ShowScreenSize = Size.Empty;
                this.UpdateWindowLayout();
            }
        }

        private void OnDeviceWinStatusChanged()
        {
            if (RecordHelper.Recording)
            {
                // A running recording is stopped and restarted afterwards only when
                // AppConfig.RecAutoStartAfterRotate is set.
                this.StopRec(AppConfig.RecAutoStartAfterRotate);
            }
        }

        private void OnShowScreenSizeChanged()
        {
            log.InfoFormat("New size:{0}.", this.ShowScreenSize.ToString());

            // In full screen or when maximized the window size is fixed, so only picView is fitted
            // inside the panel. Otherwise the window itself is resized, which raises
            // pnlContent_SizeChanged and fits picView there.
            if (FullScreened || this.WindowState == FormWindowState.Maximized)
            {
                UpdatePicViewLayout();
            }
            else
            {
                UpdateWindowLayout();
            }
        }

        private void CheckFullScreenShowTopDown(int y)
        {
            // With the tool form 48 pixels high, the status form 28 and the panel 465, y = 20
            // brings the tool form back and y = 450 (above 437) brings the status form back.
            if (!mainToolFrom.Visible && y < mainToolFrom.Height)
            {
                mainToolFrom.AutoShow();
            }
            else if (!mainStatusForm.Visible && y > pnlContent.ClientRectangle.Height - mainStatusForm.Height)
            {
                mainStatusForm.AutoShow();
            }
        }

        private void UpdateConnectionStatus()
        {
            // Picture play takes priority over mirroring, and "connecting" is shown only for a
            // mirror that is still connecting.
            if (Playing)
            {
                mainStatusForm.SetConnectStatus(Lang.Get("Play"));
                return;
            }

            if (Mirroring)
            {
                mainStatusForm.SetConnectStatus(Lang.Get("Mirror") + " - " + Lang.Get("Connected"));
                return;
            }

            if (connectionType == (int)AIRPLAY_CONNECT_TYPE.ACT_RECV_VEDIO &&
                connectionStatus == (int)CONNECT_STATUS.CST_CONNECTING)
            {
                mainStatusForm.SetConnectStatus(Lang.Get("Mirror") + " - " + Lang.Get("Connecting"));
                return;
            }

            mainStatusForm.SetConnectStatus("");
        }

        private void ShowFeedback()
        {
            try
            {
                // Each log file is added separately. A failure anywhere in this block skips the
                // remaining files but still submits the feedback below.
                string logDir = Path.Combine(AppConfig.UserAppDataPath, "log\\");
                CommUtilities.Feedback.AddLogFile(Path.Combine(logDir, "Zenvitor.AndroidRecorder.log"), false);
                CommUtilities.Feedback.AddLogFile(Path.Combine(logDir, "AudioRecorder.log.1"), false);
                CommUtilities.Feedback.AddLogFile(Path.Combine(logDir, "AudioRecorder.log.2"), false);
                CommUtilities.Feedback.AddLogFile(Config.SvrLogFile, true);
                CommUtilities.Feedback.AddLogFile(Zenvitor.Utils.Record.Config.LogFile, false);
                CommUtilities.Feedback.AddLogFile(Zenvitor.Utils.Record.Config.LogFileWXCapture, false);
                CommUtilities.Feedback.AddLogFile(CommUtilities.Config.CommUtilitiesLogFile, false);
                var di = new DirectoryInfo(logDir);
                foreach (var fi in di.GetFiles("*.dmp"))
                {
                    CommUtilities.Feedback.AddLogFile(fi.FullName, false);
                }
            }
            catch (Exception ex)
            {
                log.ErrorFormat("Error in feedback adding log, {0}.", ex.Message);
            }

            CommUtilities.Feedback.SubmitFeedback();
        }

        private void ShowErrorMessage(Zenvitor.Utils.Record.enumErrorCode erroCode, string message)
        {
            // Only the out-of-space error shows a message. The placeholder is replaced by the
            // first character of message, or by nothing when message is empty, and every other
            // error code shows nothing.
            if (erroCode == Zenvitor.Utils.Record.enumErrorCode.ERR_MSG_NOT_ENOUGH_SPACE)
            {
                string txt = Lang.Get("NotEnoughSpace").Replace("[#part#]", string.IsNullOrEmpty(message) ? "" : message.Substring(0, 1));
                MessageBoxForm.Show(this,
                txt, Lang.Get("CommError"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        #endregion General methods

        #region Licence, update and second start
        private void CheckLicense()
        {
            // Account.Initialize runs synchronously.
            Account.Initialize(this);

            // Queued, so that OnShown goes on (tool forms, AirPlay start) while the reminder shows.
            SafeBeginInvokeCallback(new FormCallback(() => TrialReminderFormNew.WarnTrial(this)));
        }

        private void CheckUpdate(bool manual)
        {
            string latest = null;
            try
            {
                // A failed fetch leaves latest null. ParseVersion then returns null, and a manual
                // check shows UpdateCheckFailed while a startup check shows nothing.
                latest = Zenvitor.CommUtilities.Update.GetLatestVersion();
            }
            catch (Exception ex)
            {
                log.Warn("Error in checking update: " + ex.Message);
            }

            Version latestVersion = ParseVersion(latest);
            Version currentVersion = ParseVersion(App.Version);
            if (latestVersion != null && currentVersion != null && latestVersion > currentVersion)
            {
                string text = Lang.Get("NewVersion").Replace("[#new#]", latestVersion.ToString()).Replace("[#cur#]", currentVersion.ToString());
                FormCallback ask = () =>
                {
                    if (MessageBoxForm.Show(this, text, Lang.Get("CheckUpdate"), MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes)
                    {
                        FileManager.OpenUrl(Urls.HomePage);
                    }
                };
                // At start the question is queued, as the trial reminder is, so that OnShown goes on while it is asked.
                if (manual) ask(); else SafeBeginInvokeCallback(ask);
            }
            else if (manual)
            {
                string text = Lang.Get(latestVersion == null ? "UpdateCheckFailed" : "LatestVersion");
                MessageBoxForm.Show(this, text, Lang.Get("CheckUpdate"), MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private static Version ParseVersion(string text)
        {
            // "V1.2.4.2 (Build 03/17/2021)" -> 1.2.4.2
            var match = System.Text.RegularExpressions.Regex.Match(text ?? "", @"\d+(\.\d+){1,3}");
            // The pattern needs at least two numeric parts, so "7" gives null. Of a longer run
            // such as "1.2.3.4.5" only the first four parts are matched.
            Version version;
            return match.Success && Version.TryParse(match.Value, out version) ? version : null;
        }

        private void OnWmCopyDataMsg(ref Message m)
        {
            try
            {
                var cds = (CopyDataStruct)Marshal.PtrToStructure(m.LParam, typeof(CopyDataStruct));
                // cbData counts bytes and the text is UTF-16, so the length in characters is half
                // of it. "SHOW_MAIN_WINDOW" with its terminating null is 34 bytes, or 17
                // characters, and the null is then trimmed.
                string text = Marshal.PtrToStringUni(cds.lpData, cds.cbData / 2).TrimEnd('\0');
                log.InfoFormat("WM_COPYDATA: {0}.", text);
                // Only this command has an effect: it shows the window, restores it from minimized
                // and brings it to the front. Every other text is only logged.
                if (text == "SHOW_MAIN_WINDOW")
                {
                    Show();
                    if (WindowState == FormWindowState.Minimized)
                    {
                        WindowState = FormWindowState.Normal;
                    }
                    Activate();
                    BringToFront();
                }
            }
            catch (Exception ex)
            {
                log.Error("Error in reading WM_COPYDATA: " + ex.Message);
            }
        }
        #endregion

        #region UI Layout

        #region Private methods

        private void CreateSubForms()
        {
            // Owned forms stay above this form and follow its minimize. They start hidden, are
            // hidden whenever this form is minimized or hidden, and re-check auto-hide when the
            // mouse leaves them.
            mainToolFrom.Owner = mainStatusForm.Owner = this;

            mainToolFrom.Visible = mainStatusForm.Visible = false;
            this.Resize += (s, e) => { mainToolFrom.Visible = mainStatusForm.Visible = !(this.WindowState == FormWindowState.Minimized); };
            this.VisibleChanged += (s, e) =>
            {
                if (!this.Visible)
                {
                    mainToolFrom.Visible = mainStatusForm.Visible = false;
                }
            };
            mainToolFrom.MouseLeave += (s, e) => CheckToolStatusShow();
            mainStatusForm.MouseLeave += (s, e) => CheckToolStatusShow();
        }

        private void CheckToolStatusShow()
        {
            // In full screen both forms hide. While streaming in a window they hide only once the
            // cursor is outside the content panel; with no stream they are left as they are.
            if (FullScreened)
            {
                mainToolFrom.AutoHide();
                mainStatusForm.AutoHide();
            }
            else if (Playing || Mirroring)
            {
                Rectangle rcContent = pnlContent.Bounds;
                if (!rcContent.Contains(PointToClient(Cursor.Position)))
                {
                    mainToolFrom.AutoHide();
                    mainStatusForm.AutoHide();
                }
            }
        }

        private void EnableStatusAutoShowHide()
        {
            mainStatusForm.EnableAutoShowHide = !RecordHelper.Recording && (Playing || Mirroring);
        }

        /// <summary>
        /// Re-applies DPI-scaled menu image size and item paddings, then resizes the help browsers;
        /// OnLanguageChanged calls it after changing texts.
        /// </summary>
        private void UpdateLayout()
        {
            this.SuspendLayout();

            this.mainMenu.ImageScalingSize = DpiHelper.GetScaledSize(18, 18);
            this.tsmiOptions.Padding = this.tsmiAbout.Padding = this.tsmiLang.Padding = tsmiHelp.Padding = this.tsmiRegister.Padding = this.tsmiCheckUpdate.Padding
                = DpiHelper.GetScaledPadding(0, 6, 0, 6);

            UpdateBrowserBounds();

            this.ResumeLayout();
        }

        private void UpdateWindowLayout()
        {
            // Full screen keeps its own size.
            if (FullScreened)
            {
                return;
            }

            Point centerPoint = new Point(
                    this.Left + this.Width / 2,
                    this.Top + this.Height / 2);
            // With no stream, the window takes the default size and keeps its centre point.
            if (ShowScreenSize.Width <= 0 || ShowScreenSize.Height <= 0)
            {
                this.Size = DefaultWindowSize;
                UpdateWindowLocation(
                    centerPoint.X - this.Size.Width / 2,
                    centerPoint.Y - this.Size.Height / 2,
                    Size.Width,
                    Size.Height);
                return;
            }

            // The window is sized to the scaled stream plus the form's vertical padding, and is
            // capped at 90% of the screen's working area, rounded down to even numbers. A
            // 1920×1040 working area gives 1728×936.
            int hTolHeight = this.Padding.Vertical;
            Size scaledSize = DpiHelper.GetScaledSize(ShowScreenSize);
            Size matchSize = new Size(scaledSize.Width, scaledSize.Height + hTolHeight);
            Size maxSize = Screen.FromHandle(this.Handle).WorkingArea.Size;
            maxSize.Width = maxSize.Width * 9 / 10 / 2 * 2;
            maxSize.Height = maxSize.Height * 9 / 10 / 2 * 2;

            if (matchSize.Width <= maxSize.Width && matchSize.Height <= maxSize.Height)
            {
                this.Size = matchSize;
            }
            else
            {
                // Too tall: the height is capped and the width follows the stream's aspect. A
                // 1080×1920 stream, 32 pixels of padding and a cap of 936 give a width of 1080 ×
                // 904 / 1920 = 508, so the window becomes 508×936.
                if (matchSize.Height > maxSize.Height)
                {
                    int newHeight = maxSize.Height;
                    int newWidth = (int)((double)showScreenSize.Width * (newHeight - hTolHeight) / showScreenSize.Height);
                    this.Size = new Size(newWidth, newHeight);
                }
                else if (matchSize.Width > maxSize.Width)
                {
                    int newWidth = maxSize.Width;
                    int newHeight = (int)((double)showScreenSize.Height * newWidth / showScreenSize.Width) + hTolHeight;
                    this.Size = new Size(newWidth, newHeight);
                }
            }

            // The window is re-centred on its previous centre and then clamped into the working
            // area.
            UpdateWindowLocation(centerPoint.X - Size.Width / 2, centerPoint.Y - Size.Height / 2, Size.Width, Size.Height);
        }

        private void UpdateWindowLocation(int x, int y, int w, int h)
        {
            Rectangle desktopRect = Screen.FromHandle(this.Handle).WorkingArea;
            // Clamping keeps the top-left corner inside the working area, at least half the width
            // on screen on the right, and at least a quarter of the height on screen at the
            // bottom. For example, with a bottom edge of 1040 and a height of 936, y is lowered to
            // at most 806.
            if (x < desktopRect.Left)
            {
                x = desktopRect.Left;
            }
            else if (x + w / 2 > desktopRect.Right)
            {
                x = desktopRect.Right - w / 2;
            }

            if (y < desktopRect.Top)
            {
                y = desktopRect.Top;
            }
            else if (y + h / 4 > desktopRect.Bottom)
            {
                y = desktopRect.Bottom - h / 4;
            }
            this.Location = new Point(x, y);
        }

        private void SetShowingWindowSize(Size size)
        {
            // When the library draws into picView (ChromeCast, or WebSocket with raw frame data),
            // the resize happens under the library's lock so rendering does not race with it.
            // Image-based frames need no lock.
            if (MirroringType == MirrorType.ChromeCast || (MirroringType == MirrorType.WebSocket && WebConnect.UsingFrameData))
            {
                ChromecastLib.LockSDLEx();
                picView.Size = size;
                ChromecastLib.UnLockSDLEx();
            }
            else
            {
                picView.Size = size;
            }
        }

        private void UpdatePicViewLayout()
        {
            pnlContent.SuspendLayout();
            if (ShowScreenSize.Width > 0 && ShowScreenSize.Height > 0)
            {
                Rectangle rect = pnlContent.ClientRectangle;
                // The stream is fitted to the panel by aspect ratio. A 1920×1080 stream in an
                // 800×465 panel becomes 800×450, 7 pixels from the top. A 1080×1920 stream becomes
                // 261×465, 269 pixels from the left.
                if (ShowScreenSize.Width > ShowScreenSize.Height)
                {
                    int expectedHeight =
                        (int)((double)ShowScreenSize.Height * (double)rect.Width / ShowScreenSize.Width);
                    if (expectedHeight <= rect.Height)
                    {
                        SetShowingWindowSize(new Size(rect.Width, expectedHeight));
                        picView.Location = new Point(rect.Left, rect.Top + (rect.Height - picView.Height) / 2);
                    }
                    else
                    {
                        int expectedWidth = (int)((double)ShowScreenSize.Width * (double)rect.Height / ShowScreenSize.Height);
                        SetShowingWindowSize(new Size(expectedWidth, rect.Height));
                        picView.Location = new Point(rect.Left + (rect.Width - picView.Width) / 2, rect.Top);
                    }
                }
                else
                {
                    int expectedWidth = (int)((double)ShowScreenSize.Width * (double)rect.Height / ShowScreenSize.Height);
                    if (expectedWidth <= rect.Width)
                    {
                        SetShowingWindowSize(new Size(expectedWidth, rect.Height));
                        picView.Location = new Point(rect.Left + (rect.Width - picView.Width) / 2, rect.Top);
                    }
                    else
                    {
                        int expectedHeight = (int)((double)ShowScreenSize.Height * (double)rect.Width / ShowScreenSize.Width);
                        SetShowingWindowSize(new Size(rect.Width, expectedHeight));
                        picView.Location = new Point(rect.Left, rect.Top + (rect.Height - picView.Height) / 2);
                    }
                }
            }
            pnlContent.ResumeLayout();
        }

        private void UpdateBrowserBounds()
        {
            // In full screen both browsers take half the panel, centred: an 1920×1080 panel gives
            // 960×540 at (480, 270). In a window they fill the panel below the tool form's height,
            // and picView fills the whole panel until UpdatePicViewLayout fits it.
            if (FullScreened)
            {
                Size sz = new Size(pnlContent.ClientRectangle.Width / 2, pnlContent.ClientRectangle.Height / 2);
                Point pt = new Point(
                    pnlContent.ClientRectangle.Left + pnlContent.ClientRectangle.Width / 4,
                    pnlContent.ClientRectangle.Top + pnlContent.ClientRectangle.Height / 4);
                browserMain.Bounds = browserLocal.Bounds = new Rectangle(pt, sz);
            }
            else
            {
                browserMain.Bounds = browserLocal.Bounds = new Rectangle(
                    pnlContent.ClientRectangle.Left,
                    pnlContent.ClientRectangle.Top + mainToolFrom.Height,
                    pnlContent.ClientRectangle.Width,
                    pnlContent.ClientRectangle.Height - mainToolFrom.Height);
                picView.Bounds = pnlContent.ClientRectangle;
            }
        }

        private void UpdateSubFormsBounds()
        {
            // The tool form (48 pixels scaled) covers the top of the panel and the status form (28
            // pixels scaled) its bottom, both as separate windows positioned in screen
            // coordinates. This method therefore runs whenever the form moves or resizes.
            mainToolFrom.Size = new Size(pnlContent.Width, DpiHelper.GetScaledValue(48, ScaleXY.Y));
            mainToolFrom.Location = this.PointToScreen(pnlContent.Location);

            mainStatusForm.Size = new Size(pnlContent.Width, DpiHelper.GetScaledValue(28, ScaleXY.Y));
            mainStatusForm.Location = this.PointToScreen(new Point(pnlContent.Left, pnlContent.Bottom - mainStatusForm.Height));
        }
        #endregion Private methods

        #region Protected methods
        private void LoadVisualStyles()
        {
            pnlContent.BackColor = Color.White;

            mainMenu.Renderer = new MainToolstripRender();
            mainMenu.Font = Fonts.Font12;

            mainToolFrom.DarkStyle = false;
            mainStatusForm.DarkStyle = false;

            // Hover and normal images are set for the Register, Options, Tutorial, Forum and Check
            // update items.
            tsmiRegister.SetImages(ResMgr.Table.MenuRegisterNormal, ResMgr.Table.MenuRegisterHover);
            tsmiOptions.SetImages(ResMgr.Table.MenuOptionsNormal, ResMgr.Table.MenuOptionsHover);
            tsmiTutorial.SetImages(ResMgr.Table.MenuTutorialNormal, ResMgr.Table.MenuTutorialHover);
            tsmiForum.SetImages(ResMgr.Table.MenuForumNormal, ResMgr.Table.MenuForumHover);
            tsmiCheckUpdate.SetImages(ResMgr.Table.MenuUpdateNormal, ResMgr.Table.MenuUpdateHover);
        }

        private void OnLanguageChanged()
        {
            this.Text = App.Name;

            tsmiOptions.Text = Lang.Get("Options");
            tsmiHelp.Text = Lang.Get("Help");
            tsmiTechSupport.Text = Lang.Get("TechSupport");
            tsmiFeedback.Text = Lang.Get("Feedback");
            tsmiLang.Text = Lang.Get("Language");
            tsmiAbout.Text = Lang.Get("About");

            tsmiRegister.Text = Lang.Get("Register");
            tsmiCheckUpdate.Text = Lang.Get("CheckUpdate");

            tsmiTutorial.Text = Lang.Get("Tutorial");
            tsmiForum.Text = Lang.Get("Forum");

            // A running recording keeps its time label; only the idle status text is replaced.
            if (!RecordHelper.Recording)
            {
                mainStatusForm.SetRecStatus(Lang.Get("Ready"));
            }

            UpdateConnectionStatus();

            // Browser Part
            browserLocal.Navigate(Urls.LocalHelp);
            // Local help is navigated again on each call, and online help too unless
            // AppConfig.AppUseLocalHelp is set. The DocumentCompleted handlers then decide which
            // of the two is shown.
            if (!AppConfig.AppUseLocalHelp)
            {
                browserMain.Navigate(Urls.MainHelp);
            }

            UpdateLayout();
        }
        #endregion Protected methods

        #endregion //End of UI Layout
    }
}
