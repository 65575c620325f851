using java.io;
using java.lang;
using java.util;
using kairo;
using kairo.common.cfg;
using kairo.unity.io;
using kairo.unity.util;
using kairo.unity.surface;
using kairo.unity.ui;
using kairo.unity.ui.menu;
using kairo.unity.form;
using surface;
using main;
using system;
using system.billing.ui;
using system.friend;
using system.panel;

namespace form
{
	public class SpForm : MyFormBase, JRunnable
	{
		private const int STATE_MAIN = 0;

		private const int STATE_SEND = 1;

		private const int STATE_RECV = 2;

		private int frame_;

		private int page_;

		private string text_;

		private string date_;

		private bool succeed_;

		private int errorCode_;

		private string errorText_;

		private int state_;

		private Vector commands_;

		private int select_;

		private int send_;

		private JThread th_;

		private Vector task_;

		private byte[] recv_;

		private int taskMax_;

		public static string addErrorText_;

		private bool bootFailed_;


		private bool crashReport_;

		private string recvDataId_ = string.Empty;

		public SpForm()
			: base(3)
		{
		}

		public SpForm(System.Exception th)
			: base(3)
		{
			text_ = null;
			if (th != null)
			{
				if (Config.PTW)
				{
					text_ = string.Empty;
				}
				if (Http.GetErrorUrl() != null)
				{
					string text = Http.GetErrorUrl();
					int num = text.LastIndexOf('/');
					if (num != -1)
					{
						text = StringEx.SubstringJ(text, num + 1);
					}
					num = text.LastIndexOf('.');
					if (num != -1)
					{
						text = StringEx.SubstringJ(text, 0, num);
					}
					text_ += text + "," + Http.GetErrorCode() + "\n";
				}
				string text2 = string.Empty + th;
				string text3 = th.GetType().Name;
				int num2 = text3.LastIndexOf('.');
				if (num2 != -1)
				{
					text3 = StringEx.SubstringJ(text3, num2 + 1);
				}
				num2 = text2.IndexOf(text3);
				if (num2 != -1)
				{
					text2 = StringEx.SubstringJ(text2, num2);
				}
				if (th is ConnectionException)
				{
					text2 = text2 + "," + ((ConnectionException)th).GetStatus();
				}
				if (th is UIException)
				{
					text2 = text2 + "," + ((UIException)th).GetStatus();
				}
				text_ += text2;
			}
		}

		private static readonly int[][] softLabels_ = new int[3][]
		{
			new int[2]
			{
				0,
				3
			},
			new int[2],
			new int[2]
		};

		public override string ToString()
		{
			return "SpForm:" + state_;
		}

		public override bool Init()
		{
			base.Init();
			ChangeState(0);
			commands_ = new Vector();
			AddCommand(-1, "发送所有的数据");
			if (Config.APPLI_TYPE == 0)
			{
				AddCommand(-2, "全部发送");
			}
			if (text_ != null)
			{
				AddCommand(-3, "显示错误内容");
			}
			AddCommand(-4, BririlinText.LT("接收存档"));
			JCalendar instance = JCalendar.GetInstance();
			instance.SetTime(new JDate(JSystem.CurrentTimeMillis()));
			string text = string.Empty + instance.Get(1);
			string text2 = string.Empty + (instance.Get(2) + 1);
			if (text2.Length == 1)
			{
				text2 = "0" + text2;
			}
			string text3 = string.Empty + instance.Get(5);
			if (text3.Length == 1)
			{
				text3 = "0" + text3;
			}
			string text4 = string.Empty + instance.Get(11);
			if (text4.Length == 1)
			{
				text4 = "0" + text4;
			}
			string text5 = string.Empty + instance.Get(12);
			if (text5.Length == 1)
			{
				text5 = "0" + text5;
			}
			string text6 = string.Empty + instance.Get(13);
			if (text6.Length == 1)
			{
				text6 = "0" + text6;
			}
			date_ = string.Empty + text + "." + text2 + "." + text3 + "_" + text4 + "." + text5 + "." + text6 + string.Empty;
			return true;
		}

		internal void AddCommand(int id, string str)
		{
			RecordStore recordStore = null;
			int num = 0;
			if (id >= 0)
			{
				int num2 = id % 10;
				string text = (string)apdat_.sysSave_.strs[2 + num2];
				string text2 = (string)apdat_.sysSave_.strs[3 + num2];
				int num3 = (int)apdat_.sysSave_.ints[6 + num2];
				if (num3 == -1)
				{
					commands_.AddElement(new string[2]
					{
						JString.ValueOf(id),
						str
					});
					return;
				}
				try
				{
					try
					{
						recordStore = RecordStore.OpenRecordStore(0);
						num = recordStore.GetRecordSize(1 + num2);
					}
					catch (System.Exception)
					{
					}
				}
				finally
				{
					if (recordStore != null)
					{
						try
						{
							recordStore.CloseRecordStore();
						}
						catch (System.Exception)
						{
						}
					}
				}
				commands_.AddElement(new string[6]
				{
					JString.ValueOf(id),
					str,
					JString.ValueOf(num),
					text,
					JString.ValueOf(num3),
					text2
				});
			}
			else if (id == -1)
			{
				try
				{
					if (Config.APPLI_TYPE == 0)
					{
						num = ScratchPad.GetSPSize(0);
					}
					else
					{
						recordStore = RecordStore.OpenRecordStore(0);
						int numRecords = recordStore.GetNumRecords();
						for (int i = 0; i < numRecords; i++)
						{
							num += recordStore.GetRecordSize(i);
						}
					}
				}
				catch (System.Exception)
				{
				}
				finally
				{
					if (recordStore != null)
					{
						try
						{
							recordStore.CloseRecordStore();
						}
						catch (System.Exception)
						{
						}
					}
				}
				commands_.AddElement(new string[3]
				{
					JString.ValueOf(id),
					str,
					JString.ValueOf(num)
				});
			}
			else if (id == -2)
			{
				try
				{
					num = ScratchPad.GetSPSize(0) + ScratchPad.GetSPSize(1);
				}
				catch (System.Exception)
				{
				}
				commands_.AddElement(new string[3]
				{
					JString.ValueOf(id),
					str,
					JString.ValueOf(num)
				});
			}
			else
			{
				commands_.AddElement(new string[3]
				{
					JString.ValueOf(id),
					str,
					JString.ValueOf(-1)
				});
			}
		}

		public override bool Update()
		{
			base.Update();
			if (dialog_ != null)
			{
				if (state_ == 0 && dialog_.result_ == 0)
				{
					string[] array = (string[])commands_.ElementAt(select_);
					int num = JInteger.ParseInt(array[0]);
					send_ = select_;
					task_ = null;
					taskMax_ = 0;
					if (num == -4)
					{
						ChangeState(2);
					}
					else
					{
						ChangeState(1);
					}
					th_ = new JThread(this);
					th_.Start();
				}
				else if (state_ == 1 || state_ == 2)
				{
					if (dialog_.result_ == 0)
					{
						th_ = new JThread(this);
						th_.Start();
					}
					else
					{
						if (task_ != null)
						{
							task_.RemoveAllElements();
						}
						task_ = null;
						ChangeState(0);
					}
				}
				dialog_ = null;
			}
			frame_ = (frame_ + 1) % int.MaxValue;
			if (state_ == 0)
			{
				if (canvas_.CheckKeyRepeat(131072))
				{
					select_ = (select_ - 1 + commands_.Size()) % commands_.Size();
				}
				else if (canvas_.CheckKeyRepeat(524288))
				{
					select_ = (select_ + 1) % commands_.Size();
				}
				else if (canvas_.CheckKeyPulse(1048576))
				{
					string[] array2 = (string[])commands_.ElementAt(select_);
					if (array2.Length > 2)
					{
						int num2 = JInteger.ParseInt(array2[0]);
						if (num2 == -3)
						{
							canvas_.ImeOnBlock(text_, 0, 1);
						}
						else
						{
							if (num2 == -4)
							{
								string text2 = null;
								canvas_.UpdateSoftLabel();
								if (Config.DEBUG)
								{
									Dialog dialog = new Dialog(3, MyFormBase.LT("※デバッグ※"));
									dialog.SetText(MyFormBase.LT("要下载'save.bin'吗？"));
									int num3 = dialog.Show();
									if (num3 == 4)
									{
										text2 = string.Empty;
									}
									if (text2 != null)
									{
										send_ = select_;
										task_ = null;
										taskMax_ = 0;
										recvDataId_ = text2;
										ChangeState(2);
										th_ = new JThread(this);
										th_.Start();
										return true;
									}
								}
								if (text2 == null)
								{
									new InputPanel(BririlinText.LT("请输入接收码"), recvDataId_, 12, 0, BririlinText.LT("接收码")).Show(canvas_, delegate(string recvcode)
									{
										try
										{
											if (recvcode != null)
											{
												send_ = select_;
												task_ = null;
												taskMax_ = 0;
												recvDataId_ = recvcode;
												ChangeState(2);
												th_ = new JThread(this);
												th_.Start();
											}
										}
										finally
										{
											SetSoftLabel(AppData.softLabels_[softLabels_[(int)state_][0]], AppData.softLabels_[softLabels_[(int)state_][1]], null, null);
										}
									});
									return true;
								}
							}
							else
							{
								if (num2 == -1)
								{
									ShowDialog("发送所有的数据", "是\t否");
								}
								else if (num2 == -2)
								{
									ShowDialog("整个一起发送", "是\t否");
								}
								else
								{
									int num4 = num2 % 10 + 1;
									if (num2 / 10 == 1)
									{
										ShowDialog(BririlinText.LT("发送中断数据<0>", JString.ValueOf(num4)), "是\t否");
									}
									else
									{
										ShowDialog(BririlinText.LT("发送存档<0>", JString.ValueOf(num4)), "是\t否");
									}
								}
								return true;
							}
						}
					}
				}
				else if (apdat_.IsPushSoftLabel(3))
				{
					return Pop();
				}
			}
			else
			{
				if (state_ == 1)
				{
					if (th_ != null)
					{
						return true;
					}
					if (succeed_)
					{
						apdat_.sysSave_.strs[4] = string.Empty;
						try
						{
							apdat_.SaveSystem();
						}
						catch (System.Exception)
						{
						}
						Dialog dialog7 = new Dialog(0, "结束");
						dialog7.SetText("发送存档完毕，\n非常感谢您的协力。\n今后还请继续关照星海公园。");
						dialog7.Show();
						return Pop();
					}
					ShowDialog("发生了错误，\n要重新尝试吗？", "是\t否");
					return true;
				}
				if (state_ == 2)
				{
					if (th_ != null)
					{
						return true;
					}
					if (succeed_)
					{
						try
						{
							if (7 <= recv_.Length && recv_[0] == 115 && recv_[1] == 97 && recv_[2] == 118 && recv_[3] == 101)
							{
								ByteArrayInputStream byteArrayInputStream = new ByteArrayInputStream(recv_);
								byteArrayInputStream.Skip(4L);
								StreamUtil.ReadByte(byteArrayInputStream);
								StreamUtil.ReadByte(byteArrayInputStream);
								int num5 = StreamUtil.ReadByte(byteArrayInputStream);
								byte[] array3;
								if (num5 >= 0)
								{
									array3 = StreamUtil.Read(byteArrayInputStream, true);
									RecordStore.WriteRecord(0, 1, array3);
									try
									{
										SecureProperty secureProperty = new SecureProperty(AppData.defSaveP_, AppData.defSaveI_, AppData.defSaveL_, AppData.defSaveS_, AppData.defSaveB_);
										secureProperty.Load(array3);
										apdat_.sysSave_.ints[6] = 0;
										apdat_.sysSave_.strs[3] = JString.ValueOf((long)secureProperty.lngs[0]);
										apdat_.sysSave_.strs[2] = secureProperty.strs[0];
										apdat_.SaveSystem();
									}
									catch (System.Exception)
									{
									}
								}
								if (num5 == -1)
								{
									Dialog dialog2 = new Dialog(4, MyFormBase.LT("信息"));
									dialog2.SetText(MyFormBase.LT("系统数据也要覆盖吗？"));
									int num6 = dialog2.Show();
									if (num6 == 2)
									{
										ChangeState(0);
										return true;
									}
									bool flag = num6 == 4;
									RecordStore recordStore = null;
									try
									{
										recordStore = RecordStore.OpenRecordStore(0);
										int numRecords = recordStore.GetNumRecords();
										for (int num7 = 0; num7 < numRecords; num7++)
										{
											if (byteArrayInputStream.Available() <= 0)
											{
												break;
											}
											array3 = StreamUtil.Read(byteArrayInputStream, true);
											if (num7 == 0)
											{
												if (flag)
												{
													recordStore.WriteRecord(num7, array3);
												}
											}
											else
											{
												recordStore.WriteRecord(num7, array3);
											}
										}
									}
									finally
									{
										if (recordStore != null)
										{
											recordStore.CloseRecordStore();
										}
										recordStore = null;
										if (!flag)
										{
											apdat_.SaveSystem();
										}
									}
									if (recvDataId_.Length > 0)
									{
										Http.Connect(Config.URL_SP + "&ver=" + 101 + "&delete=" + recvDataId_ + string.Empty, null, true);
									}
									Dialog dialog3 = new Dialog(0, MyFormBase.LT("结束"));
									dialog3.SetText(MyFormBase.LT("接收完毕。") + MyFormBase.LT("\n结束游戏"));
									dialog3.Show();
									formMan_.RemoveAllForms();
									return true;
								}
								byteArrayInputStream.Close();
							}
							else
							{
								if (recv_.Length == 0)
								{
									Dialog dialog4 = new Dialog(0, MyFormBase.LT("失败"));
									dialog4.SetText(MyFormBase.LT("没有找到文件。"));
									dialog4.Show();
									ChangeState(0);
									return true;
								}
								RecordStore.WriteRecord(0, 1, recv_);
								try
								{
									SecureProperty defSaveReq_ = new SecureProperty(AppData.defSaveP_, AppData.defSaveI_, AppData.defSaveL_, AppData.defSaveS_, AppData.defSaveB_);
									defSaveReq_.Load(recv_);
									apdat_.sysSave_.ints[6] = 0;
									apdat_.sysSave_.strs[3] = JString.ValueOf((long)defSaveReq_.lngs[0]);
									apdat_.sysSave_.strs[2] = defSaveReq_.strs[0];
									apdat_.SaveSystem();
								}
								catch (System.Exception)
								{
								}
							}
						}
						catch (System.Exception)
						{
							Dialog dialogErr = new Dialog(0, MyFormBase.LT("失败"));
							dialogErr.SetText(MyFormBase.LT("发生了错误。"));
							dialogErr.Show();
							ChangeState(0);
							return true;
						}
						Dialog dialog5 = new Dialog(0, MyFormBase.LT("结束"));
						dialog5.SetText(MyFormBase.LT("接收完毕。"));
						dialog5.Show();
						return Pop();
					}
					if (errorCode_ == -200)
					{
						Dialog dialog6 = new Dialog(0, MyFormBase.LT("失败"));
						dialog6.SetText(MyFormBase.LT("不存在指定数据。"));
						dialog6.Show();
						ChangeState(0);
						return true;
					}
					ShowDialog(MyFormBase.LT("发生了错误，\n要重新尝试吗？"), MyFormBase.LT("是\t否"));
					return true;
				}
			}
			return true;
		}

		public override void Draw(Graphics g)
		{
			base.Draw(g);
			apdat_.resInterface_.seb[46].DrawFrame(g, 0f, 0f, apdat_.resInterface_.img, 2, -1);
			int num = 0;
			int num2 = 0;
			g.SetOrigin(num, num2);
			try
			{
				_draw(g);
			}
			finally
			{
				g.SetOrigin(0, 0);
			}
			apdat_.DrawSoftMenu(g, canvas_.GetSoftLabelL(), canvas_.GetSoftLabelR());
		}

		private void _draw(Graphics g)
		{
			if (!apdat_.IsTopForm(this))
			{
				return;
			}
			int num = 48;
			for (int i = 0; i < commands_.Size(); i++)
			{
				string[] array = (string[])commands_.ElementAt(i);
				int num2 = JInteger.ParseInt(array[0]);
				if (num2 >= 0)
				{
					num += 35;
				}
				else
				{
					num += 19;
				}
			}
			int[] array2 = null;
			try
			{
				array2 = DrawWindow(g, 220, num, "发送存档", 6, 6, 21, 80, WNDFLAG_BOX);
			}
			catch (System.Exception)
			{
				array2 = new int[WNDRET_BOX_END];
				array2[WNDRET_TOP] = 120 - num / 2 + 15;
				array2[WNDRET_LEFT] = 10;
				array2[WNDRET_RIGHT] = array2[WNDRET_LEFT] + 220;
				array2[WNDRET_BOTTOM] = array2[WNDRET_TOP] + num - 15;
				array2[WNDRET_BOX_LEFT] = array2[WNDRET_LEFT] + 6;
				array2[WNDRET_BOX_RIGHT] = array2[WNDRET_RIGHT] - 6;
				array2[WNDRET_BOX_TOP] = array2[WNDRET_TOP] + 6;
				array2[WNDRET_BOX_BOTTOM] = array2[WNDRET_BOTTOM] - 21;
			}
			int x = array2[WNDRET_BOX_LEFT] + 10;
			int num3 = 0;
			num3 = array2[WNDRET_BOX_TOP] + 4;
			if (state_ == 0)
			{
				int num4 = 24;
				for (int j = 0; j < commands_.Size(); j++)
				{
					string[] array3 = (string[])commands_.ElementAt(j);
					bool flag = array3.Length > 2;
					int num5 = JInteger.ParseInt(array3[0]);
					string text = array3[1];
					int num6 = array2[WNDRET_BOX_LEFT] + 10;
					int num7 = array2[WNDRET_BOX_RIGHT] - array2[WNDRET_BOX_LEFT] - 20;
					int num8 = 0;
					if (num5 >= 0)
					{
						num8 += num4;
					}
					if (select_ == j)
					{
						g.SetColor(200, 200, 255);
						g.FillRect(num6 - 6, num3, num7 + 12, num8 + num4);
					}
					GameView.AddTouch(g, 3, num6 - 6, num3, num7 + 12, num4, 131072 | j, TouchOption.Create().Margin(0, 0, 10, num8 + 10));
					if (flag)
					{
						g.SetColor(30, 30, 30);
					}
					else
					{
						g.SetColor(128, 128, 128);
					}
					if (num5 >= 0)
					{
						g.DrawString(text, x + 20, (float)(num3 + (flag ? 0 : 10) + num4 / 2), 32);
					}
					else
					{
						g.DrawString(text, x, (float)(num3 + num4 / 2), 32);
					}
					if (flag && JInteger.ParseInt(array3[2]) != -1)
					{
						g.DrawString((JInteger.ParseInt(array3[2]) + 1023) / 1024 + "k", array2[WNDRET_BOX_RIGHT] - 10, (float)(num3 + num4 / 2), 36);
					}
					if (num5 >= 0)
					{
						int num9 = num6 + 20 + 60;
						int num10 = array2[WNDRET_BOX_RIGHT] - 10 - 24;
						g.DrawString(flag ? array3[3] : string.Empty, num9 + (num10 - num9) / 2, num3, 2);
					}
					if (num5 >= 0)
					{
						num3 += num4;
						try
						{
							apdat_.resCom_.DrawSeb(g, x - 1, num3 - 8, 150, num5 / 10);
						}
						catch (System.Exception)
						{
						}
						if (flag)
						{
							int num12 = JInteger.ParseInt(array3[4]);
							int num13 = num12 / 10000;
							int num14 = num12 % 10000 / 100;
							int num15 = num12 % 100;
							g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
							g.DrawString(LF("10,,+2"), MyFormBase.LT("<0>年<1>月<2>周", StringUtil.FormatString(JString.ValueOf(num13 + 1), 2, ' ') + "\t" + StringUtil.FormatString(JString.ValueOf(num14 + 1), 2, ' ', false) + "\t" + JString.ValueOf(num15 + 1)), (float)(x + 24 + 66 - 72), (float)num3);
							g.DrawString(MyFormBase.YEN(JLong.ParseLong(array3[5])), array2[WNDRET_BOX_RIGHT] - 10, (float)num3, 4);
						}
					}
					if (select_ == j && Active())
					{
						try
						{
							apdat_.resCom_.seb[1].Draw(g, num6 - 8, num3 + num4 / 2, apdat_.resCom_.img, -1);
						}
						catch (System.Exception)
						{
						}
						try
						{
							apdat_.resCom_.seb[1].Frame();
						}
						catch (System.Exception)
						{
						}
					}
					if (j < commands_.Size() - 1)
					{
						g.SetColor(Graphics.GetColorOfRGB(206, 187, 153));
						g.DrawLine(array2[WNDRET_BOX_LEFT] + 2, num3 + num4 + 1, array2[WNDRET_BOX_RIGHT] - 3, num3 + num4 + 1, 1f);
						num3 += 3;
					}
					num3 += num4;
				}
				num3 = GetBoxFooterY(array2[WNDRET_BOX_BOTTOM]);
				g.SetColor(AppData.COLOR_WHITE);
				g.DrawString("请选择要发送的内容", 120f, (float)num3, 2);
			}
			else if (state_ == 1)
			{
				num3 = array2[WNDRET_BOX_TOP] + (array2[WNDRET_BOX_BOTTOM] - array2[WNDRET_BOX_TOP] - 28) / 2;
				Font font = g.GetFont(null);
				g.SetColor(30, 30, 30);
				string text2 = BririlinText.LT("存档发送中");
				string text3 = string.Empty;
				for (int k = 4; k < frame_ % 16; k += 4)
				{
					text3 += ".";
				}
				int num16 = 0;
				if (taskMax_ != 0)
				{
					num16 = (taskMax_ - ((task_ == null) ? 0 : task_.Size())) * 100 / taskMax_;
				}
				g.DrawString(text2 + text3, 105f - font.StringWidthF(text2) / 2f, num3);
				g.DrawString(num16 + "%", 105f + font.StringWidthF(text2) / 2f + 19f, num3);
				text2 = "请不要按下电源键。";
				g.DrawString(text2, 120f, num3 + 16, 2);
			}
			else if (state_ == 2)
			{
				num3 = array2[WNDRET_BOX_TOP] + (array2[WNDRET_BOX_BOTTOM] - array2[WNDRET_BOX_TOP] - 28) / 2;
				Font font2 = g.GetFont(null);
				g.SetColor(30, 30, 30);
				string text4 = "数据接收中";
				string text5 = string.Empty;
				for (int l = 4; l < frame_ % 16; l += 4)
				{
					text5 += ".";
				}
				int num17 = 0;
				if (taskMax_ != 0)
				{
					num17 = (taskMax_ - ((task_ == null) ? 0 : task_.Size())) * 100 / taskMax_;
				}
				g.DrawString(text4 + text5, 105f - font2.StringWidthF(text4) / 2f, num3);
				g.DrawString(num17 + "%", 105f + font2.StringWidthF(text4) / 2f + 19f, num3);
				text4 = "请不要按下电源键。";
				g.DrawString(text4, 120f, num3 + 16, 2);
			}
		}

		public override bool Resume()
		{
			base.Resume();
			return true;
		}

		public override bool Finish()
		{
			base.Finish();
			return true;
		}

		private void ChangeState(int state)
		{
			state_ = state;
			SetSoftLabel();
		}

		private void SetSoftLabel()
		{
			int[] array = softLabels_[(int)state_];
			if (array != null)
			{
				int num = array[0];
				int num2 = array[1];
				SetSoftLabel(AppData.softLabels_[num], AppData.softLabels_[num2], null, null);
			}
		}

		internal void ShowDialog(string text, string buttons)
		{
			if (apdat_.resCom_ != null)
			{
				Push(text, buttons);
				return;
			}
			int num = 0;
			if (buttons.IndexOf('\t') != -1)
			{
				num = 3;
			}
			Dialog dialog = new Dialog(num, "信息");
			dialog.SetText(text);
			int num2 = dialog.Show();
			if (num == 3)
			{
				dialog_ = new SubForm(1);
				if (num2 == 4)
				{
					dialog_.result_ = 0;
				}
				else
				{
					dialog_.result_ = 1;
				}
			}
		}

		public void Run()
		{
			try
			{
				JThread.Sleep(100L);
			}
			catch (System.Threading.ThreadAbortException)
			{
			}
			bool flag = false;
			errorCode_ = -2;
			errorText_ = null;
			try
			{
				if (state_ == 1)
				{
					string requireUrl = Config.URL_SP + "&ver=" + 101;
					if (crashReport_)
					{
						requireUrl += "&crash=1";
					}
					if (task_ == null)
					{
						MakeSendDataTask();
					}
					while (task_.Size() > 0)
					{
						object[] array = (object[])task_.ElementAt(0);
						Http.Connect(requireUrl + "&file=" + array[1] + "&index=" + array[2] + "&date=(" + date_ + ")", (byte[])array[0], true);
						array[0] = null;
						task_.RemoveElementAt(0);
					}
				}
				else if (state_ == 2)
				{
					string text = Config.URL_SP + "&ver=" + 101;
					if (recvDataId_.Length == 0)
					{
						text += "&load=save.bin";
					}
					else
					{
						text = text + "&load=" + recvDataId_ + ".bin";
					}
					int num = 51200;
					if (task_ == null)
					{
						byte[] array2 = Http.Connect(text + "&size=1", null, false);
						if (1 < array2.Length && array2[0] == 78 && array2[1] == 71)
						{
							string[] array3 = StringUtil.Split(JString.New(array2), "\n");
							if (1 < array3.Length)
							{
								errorCode_ = JInteger.ParseInt(array3[1]);
							}
							if (2 < array3.Length)
							{
								errorText_ = array3[2];
							}
							flag = true;
							throw new System.IO.IOException();
						}
						int num2 = JInteger.ParseInt(JString.New(array2));
						task_ = new Vector();
						for (int i = 0; i < num2; i += num)
						{
							int num3 = num;
							if (i + num3 > num2)
							{
								num3 = num2 - i;
							}
							task_.Add(new int[2]
							{
								i,
								num3
							});
						}
						taskMax_ = task_.Size();
						recv_ = new byte[num2];
					}
					while (task_.Size() > 0)
					{
						int[] array4 = (int[])task_.ElementAt(0);
						byte[] array5 = Http.Connect(text + "&pos=" + array4[0] + "&len=" + array4[1], null, false);
						if (1 < array5.Length && array5[0] == 78 && array5[1] == 71)
						{
							string[] array6 = StringUtil.Split(JString.New(array5), "\n");
							if (1 < array6.Length)
							{
								errorCode_ = JInteger.ParseInt(array6[1]);
							}
							if (2 < array6.Length)
							{
								errorText_ = array6[2];
							}
							flag = true;
							throw new System.IO.IOException();
						}
						JSystem.Arraycopy(array5, 0, recv_, array4[0], array5.Length);
						task_.RemoveElementAt(0);
					}
					if (recvDataId_.Length > 0)
					{
						Http.Connect(Config.URL_SP + "&ver=" + 101 + "&delete=" + recvDataId_ + ".bin", null, true);
					}
				}
				succeed_ = true;
			}
			catch (System.Exception exception)
			{
				succeed_ = false;
				if (!flag)
				{
					errorCode_ = Http.GetErrorCode();
					errorText_ = Http.GetErrorUrl();
				}
				if (Config.PRINT)
				{
					Log.Info(exception);
				}
			}
			th_ = null;
		}

		internal void MakeSendDataTask()
		{
			string[] array = (string[])commands_.ElementAt(send_);
			int num = JInteger.ParseInt(array[0]);
			string text = (string)("dev=" + apdat_.platform_ + "\nver=" + 101 + "\nfriend=" + BririlinService.GetInstance().GetUserId() + " " + MyFriend.GetInstance().GetFriendID() + " " + MyFriend.GetInstance().GetFriendName() + "\nroot=" + BririlinService.GetInstance().CheckRoot() + "\ncheat=" + (BririlinService.GetInstance().GetCheatCount() > 0L) + "\nminute=" + MyFriend.GetInstance().friSave_.ints[1].Get() + "\nerr=" + apdat_.sysSave_.strs[4] + "\n" + addErrorText_ + "\n");
			if (num == -1)
			{
				text += "system";
			}
			else if (num == -2)
			{
				text += "all";
			}
			else if (num / 10 == 1)
			{
				text = text + "auto" + (num % 10 + 1);
			}
			else
			{
				text = text + "save" + (num % 10 + 1);
			}
			BillingManager instance = BillingManager.GetInstance();
			Vector purchaseLog = instance.GetPurchaseLog();
			for (int i = 0; i < purchaseLog.Size(); i++)
			{
				PurchaseRecord purchaseRecord = (PurchaseRecord)purchaseLog.ElementAt(i);
				text = text + "\n" + purchaseRecord;
			}
			ByteListOutputStream byteListOutputStream = new ByteListOutputStream();
			StreamUtil.WriteByte(byteListOutputStream, 115);
			StreamUtil.WriteByte(byteListOutputStream, 97);
			StreamUtil.WriteByte(byteListOutputStream, 118);
			StreamUtil.WriteByte(byteListOutputStream, 101);
			StreamUtil.WriteByte(byteListOutputStream, 48);
			StreamUtil.WriteByte(byteListOutputStream, (sbyte)Config.APPLI_TYPE);
			if (num >= 0)
			{
				int num2 = num % 10;
				try
				{
					byte[] array2 = RecordStore.ReadRecord(0, 1 + num2);
					StreamUtil.WriteByte(byteListOutputStream, (sbyte)num);
					StreamUtil.Write(byteListOutputStream, array2, true);
				}
				catch (System.Exception ex)
				{
					text = text + "\nfailed-read[" + ex + "]";
					num = -1;
				}
			}
			if (num == -1)
			{
				StreamUtil.WriteByte(byteListOutputStream, (sbyte)num);
				if (Config.APPLI_TYPE == 0)
				{
					byte[] array3 = ScratchPad.ReadByteArray(0, 0, ScratchPad.GetSPSize(0));
					StreamUtil.Write(byteListOutputStream, array3, true);
				}
				else
				{
					RecordStore recordStore = null;
					try
					{
						recordStore = RecordStore.OpenRecordStore(0);
						int numRecords = recordStore.GetNumRecords();
						for (int j = 0; j < numRecords; j++)
						{
							StreamUtil.Write(byteListOutputStream, recordStore.ReadRecord(j), true);
						}
					}
					finally
					{
						if (recordStore != null)
						{
							recordStore.CloseRecordStore();
						}
						recordStore = null;
					}
				}
			}
			if (num == -2)
			{
				StreamUtil.WriteByte(byteListOutputStream, (sbyte)num);
				byte[] array3 = null;
				array3 = ScratchPad.ReadByteArray(0, 0, ScratchPad.GetSPSize(0));
				StreamUtil.Write(byteListOutputStream, array3, true);
				array3 = null;
				array3 = ScratchPad.ReadByteArray(1, 0, ScratchPad.GetSPSize(1));
				StreamUtil.Write(byteListOutputStream, array3, true);
			}
			int num3 = 51200;
			task_ = new Vector();
			task_.Add(new object[3]
			{
				StringEx.GetBytes(text),
				"info",
				"0"
			});
			int k = 0;
			for (int l = 0; k < byteListOutputStream.Size(); l++)
			{
				int num4 = byteListOutputStream.Size() - k;
				if (num4 > num3)
				{
					num4 = num3;
				}
				task_.Add(new object[3]
				{
					byteListOutputStream.ToByteArray(k, num4),
					"save",
					JString.ValueOf(l)
				});
				k += num3;
			}
			taskMax_ = task_.Size();
		}

		public override int GetTouchValue(int type, int index)
		{
			type = (int)(type & 0xFFFF0000u);
			int num = type;
			if (num != 131072)
			{
				return base.GetTouchValue(type, index);
			}
			return select_;
		}

		public override void SetTouchValue(int type, int value)
		{
			type = (int)(type & 0xFFFF0000u);
			int num = type;
			if (num != 131072)
			{
				base.SetTouchValue(type, value);
			}
			else
			{
				select_ = value;
			}
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public static bool Show(System.Exception th = null, bool bootFailed = false)
		{
			FormManager instance = FormManager.GetInstance();
			instance.RemoveAllForms();
			SpForm spForm = new SpForm(th);
			spForm.bootFailed_ = bootFailed;
			spForm.crashReport_ = true;
			instance.Push(spForm);
			return true;
		}
	}
}
