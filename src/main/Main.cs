/*
 * Runs the app's lifecycle on top of IApplication. OnCreate starts the native plugin, sets the
 * logical viewport, shows the boot form and loads the soft-key label and text tables. OnUpdate
 * then drives FormManager each frame and picks the frame rate. It also turns uncaught errors
 * either into a dialog or into a stored error log with an offer to send a report. SetJingle and
 * OnUpdate share the static jingle fields: setting a jingle mutes sound channel 0, and OnUpdate
 * clears the jingle after a wait, which restores the volume.
 */
using kairo.common.cfg;
using kairo.unity.form;
using kairo.unity.io;
using kairo.unity.ui;
using kairo.unity.util;
using surface;
using form;

namespace main
{
	public class Main : IApplication
	{
		public static SoundBase jingle_;
		public static int jingleWait_;

		public Main() : base()
		{
			Init(this);
		}

		/// <summary>
		/// The cast assumes the registered current app is this class, which the constructor's
		/// Init(this) sets up.
		/// </summary>
		public static Main GetInstance()
		{
			return (Main) GetCurrentApp();
		}
	
		//------------------------------------------------------------
		//アプリケーションイベント
		//------------------------------------------------------------
	
		protected override void OnCreate()
		{
			base.OnCreate();
            native.AppPlugin.Init(Language.Get(), Config.PRINT, Config.BASE64_PUBLIC_KEY);
            SetViewport(240, 280);
			var appData = AppData.GetInstance();
			var canvas = Canvas.GetInstance();

			canvas.SetBackground(Graphics.GetColorOfRGB(0, 0, 0));
			
			var formMan = FormManager.GetInstance();
			canvas.SetDisplayCurrent(this);
			formMan.ChangeCurrentForm(appData.frmBoot_, false);
		

			// テキスト読み込み
			JarInflater jarInflater = null;
			try
			{
				string[] temp = null;
				string[][] list = null;

				// The text files are read from the archive in record 1; the finally block closes
				// it even when a load throws.
				jarInflater = new JarInflater(RecordStore.ReadRecord(1, 0));

				// 置き換え文字のリストを作る
				temp = (string[]) StringUtil.LoadStringArray(jarInflater, "softkey.txt");
				if (temp != null)
				{
					list = new string[temp.Length][];
					for (int i = 0; i < list.Length; i++)
					{
						// Each line becomes one row of tab-separated columns.
						list[i] = StringUtil.Split(temp[i], "\t", false, false, false);
					}
					Language.SetSoftLabelTable(list);
				}

				// テキストのリストを作る
				temp = (string[]) StringUtil.LoadStringArray(jarInflater, "text.txt");
				if (temp != null)
				{
					list = new string[temp.Length][];
					for (int i = 0; i < list.Length; i++)
					{
						// Literal backslash-n pairs become real newlines before splitting, so text
						// entries can span lines.
						temp[i] = StringUtil.Replace(temp[i], "\\n", "\n");
						list[i] = StringUtil.Split(temp[i], "\t", false, false, false);
					}
					Language.SetTextTable(list);
				}
			}
			catch (System.Exception e)
			{
				// On failure the text tables stay unset, and the error is logged only when
				// Config.PRINT is on.
				if (Config.PRINT) Log.Info(e);
			}
			finally
			{
				if (jarInflater != null) jarInflater.Close();
			}
		}

		protected override void OnUpdate()
		{
            var appData = AppData.GetInstance();
			var canvas = Canvas.GetInstance();
			var formMan = FormManager.GetInstance();
			
			try
			{
				// The rate is reset to 20 before each Execute; the debug switches below may then
				// override it.
				formMan.SetTargetFps(20);
				formMan.Execute();

				//ジングルを止め、少し経ってから再開させる
				if (jingle_ != null)
				{
					if (jingle_.GetState() == 3
					    || jingle_.GetState() == 0)
					{

						// Post-decrement counts only frames in state 3 or 0: with wait 20 the test
						// first passes on the 21st such frame.
						if (jingleWait_-- <= 0)
						{
							SetJingle(null);
						}
					}
				}
				if (Config.FPS_UNLIMITED)
				{
					formMan.SetTargetFps(120);
				}
				if (Config.DEBUG_FAST && canvas.CheckKeyState(16))
				{
					formMan.SetTargetFps(400);
				}
				if (Config.DEBUG_SLOW && canvas.CheckKeyState(1024))
				{
					formMan.SetTargetFps(2);
				}
				
				// vSync is off so that Unity honours targetFrameRate.
				UnityEngine.QualitySettings.vSyncCount = 0;
				UnityEngine.Application.targetFrameRate = formMan.GetTargetFps();
				
			}
			catch (NotPermitException e)
			{
                kairo.unity.ui.Dialog dialog = new kairo.unity.ui.Dialog(0, "确认");
				dialog.SetText(Language.LT("无法启动") + "<br>" + e.DisplayMessage);
				dialog.Show();
				formMan.RemoveAllForms();
				if (formMan.GetFormsNum() == 0)
				{
					Terminate();
				}
			}
			catch (System.Exception e)
			{
				if (Config.PRINT) Log.Info(e);
	
				var errorInit = false;
				// A report is offered only when the service has started, the package passes its
				// check and the locale country is not CN.
				var errorSend = system.BririlinService.GetInstance().IsStart()
								&& !system.BririlinService.GetInstance().IsIllegalPackage()
								&& java.util.JLocale.GetDefault().GetCountry() != "CN";
				// まともにセーブファイルを読み込む前に落ちた場合や未許諾ドメインの場合はその旨伝えるだけ
				if (appData.save_ == null || !errorSend)
				{
					kairo.unity.ui.Dialog dialog = new kairo.unity.ui.Dialog(0, "错误");
					dialog.SetText("发生了错误。" + (Config.DEBUG ? '\n' + e.ToString() : string.Empty));
					dialog.Show();
					if ((canvas.GetKeypadState() & 2048) != 0) errorInit = true;
				}
				else
				{
					// エラー内容を保存する
					string str = "";
					for (int i = 0; i < formMan.GetFormsNum(); i++)
					{
						str += formMan.GetForm(i) + "\n";
					}

					// The error text and the list of open forms are appended, keeping the last
					// 1024 characters: a 1300-character log keeps its tail from index 276.
					appData.sysSave_.strs[4] += e.ToString() + ":" + str;
					if (appData.sysSave_.strs[4].Length() > 1024)
					{
						appData.sysSave_.strs[4] = appData.sysSave_.strs[4].SubstringJ(appData.sysSave_.strs[4].Length() - 1024);
					}
					{
						try
						{
							// A failed save is ignored so the report dialog still appears.
							appData.SaveSystem();
						}
						catch (System.Exception e2)
						{
							// セーブ失敗したら聞くだけ聞いておこう
						}
					}

					// 詳細情報を送るかと聞く
					Dialog dialog = new Dialog(Dialog.YES_NO, "错误");
					dialog.SetText("出现错误。\n为了解决问题，可以放松错误情报吗？\n（※个人情报不会发送）");
					int result = dialog.Show();
					if (result == 4)
					{
						// 送る
						try
						{
							SpForm.addErrorText_ = "国ｺｰﾄﾞ:" + java.util.JLocale.GetDefault().GetCountry() + "\n";
							SpForm.addErrorText_ = "pkg   :" + GetCurrentApp().GetPackageName() + "\n";
						}
						catch (System.Exception e2) {}
						SpForm.addErrorText_ = "e:" + e + "\n";
						SpForm.Show(e, false);
						// Returning here skips the form clearing and Terminate below.
						return;
					}
				}
	
				if (errorInit)
				{
					formMan.RemoveAllForms();
					formMan.Push(new SpForm(e));
				}
				else
				{
					formMan.RemoveAllForms();
				}
				
				// The app ends only once no forms remain.
				if (formMan.GetFormsNum() == 0)
				{
					Terminate();
				}
			}
		}

		protected override void OnDraw()
		{
			try
			{
				FormManager formMan = FormManager.GetInstance();
				formMan.OnDraw();
			}
			catch (System.Exception e)
			{
				// Draw errors are always logged and then swallowed, so one bad frame does not stop
				// the loop.
				Log.Info(e);
			}
		}

		protected override void OnResume()
		{
		}

		protected override void OnSuspend()
		{
			analytics.AnalyticsTracker.DispatchPageView();
		}

		protected override void OnDestroy()
		{
            native.AppPlugin.Finish();
        }
	
		/// <summary>
		/// A null sound restores channel 0 to sysSave_.ints[3] times 51 (5 gives 255), so sysSave_
		/// must be loaded. Any other sound mutes that channel until OnUpdate clears it.
		/// </summary>
		public static void SetJingle(SoundBase sound, int wait = 20)
		{
			var appData = AppData.GetInstance();
			var soundPlayer = SoundPlayer.GetInstance();
			
			jingle_ = sound;
			jingleWait_ = wait;
			if (jingle_ == null)
			{
				soundPlayer.SetVolume(0, (int) appData.sysSave_.ints[3] * 51);
			}
			else
			{
				soundPlayer.SetVolume(0, 0);
			}
		}
		
		public static SoundBase GetJingle()
		{
			return Main.jingle_;
		}
		
		public override FormManagerBase GetFormManager()
		{
			return FormManager.GetInstance();
		}
	}
}
