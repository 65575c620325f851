/*
 * A menu form that uploads save or system data to a server in chunks and downloads a save back by
 * a receive code, with the HTTP work done on a worker thread. Init builds the command list, and
 * Update handles keys and dialog answers. Update starts a JThread that runs Run, then waits until
 * Run clears th_ before acting on succeed_ and errorCode_. The form and the worker share state_,
 * task_, taskMax_, recv_ and the result fields. task_ survives a retry, so Run resumes with
 * whatever items remain. _draw shows the command list in the main state and a percentage from
 * task_ and taskMax_ while a transfer runs.
 */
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
	/// <summary>
	/// Implements JRunnable so the form itself is the body of the worker thread started in Update;
	/// Run reads state_ to choose between sending and receiving.
	/// </summary>
	public class SpForm : MyFormBase, JRunnable
	{
		/// <summary>
		/// The state values index rows of softLabels_, so every state needs a matching row there.
		/// </summary>
		private const int STATE_MAIN = 0;

		private const int STATE_SEND = 1;

		private const int STATE_RECV = 2;

		/// <summary>
		/// Counts Update calls and drives the animated progress dots.
		/// </summary>
		private int frame_;

		private int page_;

		/// <summary>
		/// Error report built by the exception constructor; when it is non-null, Init adds the
		/// command that shows it.
		/// </summary>
		private string text_;

		/// <summary>
		/// Timestamp set in Init and sent as the date parameter of every upload request, so all
		/// chunks from one form share it.
		/// </summary>
		private string date_;

		/// <summary>
		/// Outcome of the last Run; Update reads it only after th_ has become null.
		/// </summary>
		private bool succeed_;

		/// <summary>
		/// Reset to -2 at the start of each Run, then set from a server error reply or from
		/// Http.GetErrorCode; -200 selects the "no data" message.
		/// </summary>
		private int errorCode_;

		private string errorText_;

		private int state_;

		/// <summary>
		/// Each element is a string array: id and label, then for enabled entries a size in bytes
		/// (-1 for none), and for slot ids also name, save date and money. Two-element entries are
		/// disabled.
		/// </summary>
		private Vector commands_;

		private int select_;

		/// <summary>
		/// Index of the command being transferred, copied from select_ when a transfer starts;
		/// MakeSendDataTask reads it.
		/// </summary>
		private int send_;

		/// <summary>
		/// Non-null while a worker runs; Run clears it as its last step, which is what Update waits
		/// for.
		/// </summary>
		private JThread th_;

		/// <summary>
		/// Pending work: object arrays of payload, file name and index when sending, int pairs of
		/// offset and length when receiving. An item is removed only after it succeeds, so a retry
		/// resumes where the last attempt stopped.
		/// </summary>
		private Vector task_;

		/// <summary>
		/// Sized from the length the server reports; each chunk is copied in at its offset.
		/// </summary>
		private byte[] recv_;

		/// <summary>
		/// Queue length when the queue was built; progress is finished items over this.
		/// </summary>
		private int taskMax_;

		/// <summary>
		/// Added as its own line to the info text of every upload.
		/// </summary>
		public static string addErrorText_;

		private bool bootFailed_;


		/// <summary>
		/// Set by Show; adds crash=1 to the upload URL.
		/// </summary>
		private bool crashReport_;

		/// <summary>
		/// Receive code; when empty, save.bin is fetched and no delete request follows.
		/// </summary>
		private string recvDataId_ = string.Empty;

		public SpForm()
			: base(3)
		{
		}

		/// <summary>
		/// Builds text_ from the last HTTP error and the exception. If Config.PTW is false, text_
		/// starts null, but C# concatenation treats null as empty, so the appends still produce a
		/// string.
		/// </summary>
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
					string errorName = Http.GetErrorUrl();
					// Keeps only the file name without its extension: "a/b/page.php" with error
					// code 3 gives the line "page,3".
					int index = errorName.LastIndexOf('/');
					if (index != -1)
					{
						errorName = StringEx.SubstringJ(errorName, index + 1);
					}
					index = errorName.LastIndexOf('.');
					if (index != -1)
					{
						errorName = StringEx.SubstringJ(errorName, 0, index);
					}
					text_ += errorName + "," + Http.GetErrorCode() + "\n";
				}
				// message is the exception's ToString, cut to start where the type name first
				// appears so that any text before it is dropped.
				string message = string.Empty + th;
				string typeName = th.GetType().Name;
				int typeIndex = typeName.LastIndexOf('.');
				if (typeIndex != -1)
				{
					typeName = StringEx.SubstringJ(typeName, typeIndex + 1);
				}
				typeIndex = message.IndexOf(typeName);
				if (typeIndex != -1)
				{
					message = StringEx.SubstringJ(message, typeIndex);
				}
				// For these two exception types a status value is appended after a comma.
				if (th is ConnectionException)
				{
					message = message + "," + ((ConnectionException)th).GetStatus();
				}
				if (th is UIException)
				{
					message = message + "," + ((UIException)th).GetStatus();
				}
				text_ += message;
			}
		}

		/// <summary>
		/// Per-state pair of indexes into AppData.softLabels_ for the left and right labels: the
		/// main state uses 0 and 3, and the send and receive rows are both 0 and 0.
		/// </summary>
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

		/// <summary>
		/// Gives the state number, e.g. "SpForm:1" while sending.
		/// </summary>
		public override string ToString()
		{
			return "SpForm:" + state_;
		}

		/// <summary>
		/// Resets to the main state and builds the commands: -1 always, -2 only when APPLI_TYPE is
		/// 0, -3 only when text_ is set, and -4 always. No slot ids (&gt;= 0) are added here.
		/// </summary>
		public override bool Init()
		{
			base.Init();
			ChangeState(STATE_MAIN);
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
			// Builds date_ as year.month.day_hour.minute.second, padding single digits to two ("9"
			// becomes "09"); 1 is added to the month field before padding.
			JCalendar calendar = JCalendar.GetInstance();
			calendar.SetTime(new JDate(JSystem.CurrentTimeMillis()));
			string year = string.Empty + calendar.Get(1);
			string month = string.Empty + (calendar.Get(2) + 1);
			if (month.Length == 1)
			{
				month = "0" + month;
			}
			string day = string.Empty + calendar.Get(5);
			if (day.Length == 1)
			{
				day = "0" + day;
			}
			string hour = string.Empty + calendar.Get(11);
			if (hour.Length == 1)
			{
				hour = "0" + hour;
			}
			string minute = string.Empty + calendar.Get(12);
			if (minute.Length == 1)
			{
				minute = "0" + minute;
			}
			string second = string.Empty + calendar.Get(13);
			if (second.Length == 1)
			{
				second = "0" + second;
			}
			date_ = string.Empty + year + "." + month + "." + day + "_" + hour + "." + minute + "." + second + string.Empty;
			return true;
		}

		/// <summary>
		/// Appends one command entry together with the size of the data it would send. Size lookups
		/// that throw are swallowed and leave size at 0 or at a partial sum, so the entry stays
		/// enabled.
		/// </summary>
		internal void AddCommand(int id, string str)
		{
			RecordStore recordStore = null;
			int size = 0;
			if (id >= 0)
			{
				// Only the last digit picks the slot: id 12 uses slot 2, i.e. name strs[4], money
				// strs[5], date ints[8] and record 3.
				int slot = id % 10;
				string saveName = (string)apdat_.sysSave_.strs[2 + slot];
				string saveMoney = (string)apdat_.sysSave_.strs[3 + slot];
				int saveDate = (int)apdat_.sysSave_.ints[6 + slot];
				// A save date of -1 marks an empty slot; the two-element entry is drawn grey and
				// ignored on confirm.
				if (saveDate == -1)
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
						// The slot's data lives in record 1 + slot of store 0.
						recordStore = RecordStore.OpenRecordStore(0);
						size = recordStore.GetRecordSize(1 + slot);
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
					JString.ValueOf(size),
					saveName,
					JString.ValueOf(saveDate),
					saveMoney
				});
			}
			else if (id == -1)
			{
				try
				{
					// When APPLI_TYPE is 0 the size is that of scratchpad 0; otherwise it is the
					// sum of all record sizes in store 0, starting at record 0.
					if (Config.APPLI_TYPE == 0)
					{
						size = ScratchPad.GetSPSize(0);
					}
					else
					{
						recordStore = RecordStore.OpenRecordStore(0);
						int numRecords = recordStore.GetNumRecords();
						for (int i = 0; i < numRecords; i++)
						{
							size += recordStore.GetRecordSize(i);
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
					JString.ValueOf(size)
				});
			}
			else if (id == -2)
			{
				try
				{
					// Sums both scratchpads, matching the two blocks MakeSendDataTask writes for
					// -2.
					size = ScratchPad.GetSPSize(0) + ScratchPad.GetSPSize(1);
				}
				catch (System.Exception)
				{
				}
				commands_.AddElement(new string[3]
				{
					JString.ValueOf(id),
					str,
					JString.ValueOf(size)
				});
			}
			else
			{
				// Other ids such as -3 and -4 get size -1, so no size is drawn, yet they keep
				// three elements and stay selectable.
				commands_.AddElement(new string[3]
				{
					JString.ValueOf(id),
					str,
					JString.ValueOf(-1)
				});
			}
		}

		/// <summary>
		/// Runs once per frame. It first consumes a pending dialog_ answer, then handles keys in
		/// the main state or polls the worker in the send and receive states.
		/// </summary>
		public override bool Update()
		{
			base.Update();
			if (dialog_ != null)
			{
				// Answer 0 is "yes": the queue is cleared and taskMax_ zeroed so Run rebuilds
				// both, and a worker starts in receive mode for -4 and in send mode for any other
				// id.
				if (state_ == STATE_MAIN && dialog_.result_ == 0)
				{
					string[] command = (string[])commands_.ElementAt(select_);
					int commandId = JInteger.ParseInt(command[0]);
					send_ = select_;
					task_ = null;
					taskMax_ = 0;
					if (commandId == -4)
					{
						ChangeState(STATE_RECV);
					}
					else
					{
						ChangeState(STATE_SEND);
					}
					th_ = new JThread(this);
					th_.Start();
				}
				else if (state_ == STATE_SEND || state_ == STATE_RECV)
				{
					// "Yes" on the retry prompt starts a new worker with task_ unchanged, so Run
					// continues from the first unfinished item; any other answer discards the
					// queue and returns to the menu.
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
						ChangeState(STATE_MAIN);
					}
				}
				dialog_ = null;
			}
			// The counter peaks at int.MaxValue - 1 and then returns to 0, so the addition never
			// overflows.
			frame_ = (frame_ + 1) % int.MaxValue;
			if (state_ == STATE_MAIN)
			{
				if (canvas_.CheckKeyRepeat(131072))
				{
					// Wraps around: with 4 entries, moving up from 0 gives (0 - 1 + 4) % 4 = 3.
					select_ = (select_ - 1 + commands_.Size()) % commands_.Size();
				}
				else if (canvas_.CheckKeyRepeat(524288))
				{
					select_ = (select_ + 1) % commands_.Size();
				}
				else if (canvas_.CheckKeyPulse(1048576))
				{
					string[] command = (string[])commands_.ElementAt(select_);
					// Two-element entries (empty slots) do nothing on confirm.
					if (command.Length > 2)
					{
						int commandId = JInteger.ParseInt(command[0]);
						if (commandId == -3)
						{
							canvas_.ImeOnBlock(text_, 0, 1);
						}
						else
						{
							if (commandId == -4)
							{
								string recvId = null;
								canvas_.UpdateSoftLabel();
								// In debug builds, answer 4 sets an empty code, so Run fetches
								// save.bin; any other answer falls through to the code input
								// below.
								if (Config.DEBUG)
								{
									Dialog dialog = new Dialog(3, MyFormBase.LT("※デバッグ※"));
									dialog.SetText(MyFormBase.LT("要下载'save.bin'吗？"));
									int answer = dialog.Show();
									if (answer == 4)
									{
										recvId = string.Empty;
									}
									if (recvId != null)
									{
										send_ = select_;
										task_ = null;
										taskMax_ = 0;
										recvDataId_ = recvId;
										ChangeState(STATE_RECV);
										th_ = new JThread(this);
										th_.Start();
										return true;
									}
								}
								if (recvId == null)
								{
									// Show returns at once, and the delegate runs later with the
									// entered code, or with null to abort. The finally block
									// restores the soft labels for the state current at that time,
									// which is receive if a transfer started.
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
												ChangeState(STATE_RECV);
												th_ = new JThread(this);
												th_.Start();
											}
										}
										finally
										{
											SetSoftLabel(AppData.softLabels_[softLabels_[state_][0]], AppData.softLabels_[softLabels_[state_][1]], null, null);
										}
									});
									return true;
								}
							}
							else
							{
								if (commandId == -1)
								{
									ShowDialog("发送所有的数据", "是\t否");
								}
								else if (commandId == -2)
								{
									ShowDialog("整个一起发送", "是\t否");
								}
								else
								{
									// For commandId 12 the auto-data prompt shows 3; for commandId
									// 2 the save prompt shows 3.
									int slotNo = commandId % 10 + 1;
									if (commandId / 10 == 1)
									{
										ShowDialog(BririlinText.LT("发送中断数据<0>", JString.ValueOf(slotNo)), "是\t否");
									}
									else
									{
										ShowDialog(BririlinText.LT("发送存档<0>", JString.ValueOf(slotNo)), "是\t否");
									}
								}
								return true;
							}
						}
					}
				}
				else if (apdat_.IsPushSoftLabel(3))
				{
					// In the main state, soft label 3 closes this form.
					return Pop();
				}
			}
			else
			{
				if (state_ == STATE_SEND)
				{
					// The worker is still running, so nothing changes this frame.
					if (th_ != null)
					{
						return true;
					}
					if (succeed_)
					{
						// Clears the stored error text that was sent as err= in the info text,
						// then saves the system data; a failed save is ignored.
						apdat_.sysSave_.strs[4] = string.Empty;
						try
						{
							apdat_.SaveSystem();
						}
						catch (System.Exception)
						{
						}
						Dialog sentDialog = new Dialog(0, "结束");
						sentDialog.SetText("发送存档完毕，\n非常感谢您的协力。\n今后还请继续关照星海公园。");
						sentDialog.Show();
						return Pop();
					}
					// Failure offers a retry, whose answer comes back through dialog_ and is
					// handled at the top of Update.
					ShowDialog("发生了错误，\n要重新尝试吗？", "是\t否");
					return true;
				}
				if (state_ == STATE_RECV)
				{
					if (th_ != null)
					{
						return true;
					}
					if (succeed_)
					{
						try
						{
							// Data of at least 7 bytes that starts with the four signature bytes
							// MakeSendDataTask writes is treated as a packaged upload; anything
							// else is treated as one raw save record.
							if (7 <= recv_.Length && recv_[0] == 115 && recv_[1] == 97 && recv_[2] == 118 && recv_[3] == 101)
							{
								ByteArrayInputStream byteArrayInputStream = new ByteArrayInputStream(recv_);
								// Skips the four signature bytes and the two header bytes (48 and
								// the sender's APPLI_TYPE), then reads the kind byte written by
								// MakeSendDataTask: a slot id, -1 or -2.
								byteArrayInputStream.Skip(4L);
								StreamUtil.ReadByte(byteArrayInputStream);
								StreamUtil.ReadByte(byteArrayInputStream);
								int sendId = StreamUtil.ReadByte(byteArrayInputStream);
								byte[] record;
								if (sendId >= 0)
								{
									// A slot upload is always restored into record 1 of store 0,
									// whatever slot it came from. The slot-0 summary in sysSave_
									// (date ints[6], money strs[3], name strs[2]) is then
									// refreshed from that record, matching the layout AddCommand
									// reads.
									record = StreamUtil.Read(byteArrayInputStream, true);
									RecordStore.WriteRecord(0, 1, record);
									try
									{
										SecureProperty secureProperty = new SecureProperty(AppData.defSaveP_, AppData.defSaveI_, AppData.defSaveL_, AppData.defSaveS_, AppData.defSaveB_);
										secureProperty.Load(record);
										apdat_.sysSave_.ints[6] = 0;
										apdat_.sysSave_.strs[3] = JString.ValueOf((long)secureProperty.lngs[0]);
										apdat_.sysSave_.strs[2] = secureProperty.strs[0];
										apdat_.SaveSystem();
									}
									catch (System.Exception)
									{
									}
								}
								// Kind -1 carries the records of store 0 in index order.
								if (sendId == -1)
								{
									Dialog systemDialog = new Dialog(4, MyFormBase.LT("信息"));
									systemDialog.SetText(MyFormBase.LT("系统数据也要覆盖吗？"));
									int answer = systemDialog.Show();
									// Answer 2 cancels back to the menu; answer 4 also overwrites
									// record 0, and any other answer keeps it.
									if (answer == 2)
									{
										ChangeState(STATE_MAIN);
										return true;
									}
									bool overwriteSystem = answer == 4;
									RecordStore recordStore = null;
									try
									{
										recordStore = RecordStore.OpenRecordStore(0);
										int numRecords = recordStore.GetNumRecords();
										// Records are written in order until the stream runs out,
										// so a shorter payload leaves the later records as they
										// were.
										for (int recordId = 0; recordId < numRecords; recordId++)
										{
											if (byteArrayInputStream.Available() <= 0)
											{
												break;
											}
											record = StreamUtil.Read(byteArrayInputStream, true);
											if (recordId == 0)
											{
												if (overwriteSystem)
												{
													recordStore.WriteRecord(recordId, record);
												}
											}
											else
											{
												recordStore.WriteRecord(recordId, record);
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
										// When record 0 was kept, the in-memory system data is
										// saved again.
										if (!overwriteSystem)
										{
											apdat_.SaveSystem();
										}
									}
									// After a full restore, the server data for the code is
									// deleted and the game ends by removing every form.
									if (recvDataId_.Length > 0)
									{
										Http.Connect(Config.URL_SP + "&ver=" + 101 + "&delete=" + recvDataId_ + string.Empty, null, true);
									}
									Dialog quitDialog = new Dialog(0, MyFormBase.LT("结束"));
									quitDialog.SetText(MyFormBase.LT("接收完毕。") + MyFormBase.LT("\n结束游戏"));
									quitDialog.Show();
									formMan_.RemoveAllForms();
									return true;
								}
								// Other kinds, such as -2, reach this point with nothing written
								// and go on to the completion dialog.
								byteArrayInputStream.Close();
							}
							else
							{
								// An empty buffer means the server reported size 0.
								if (recv_.Length == 0)
								{
									Dialog notFoundDialog = new Dialog(0, MyFormBase.LT("失败"));
									notFoundDialog.SetText(MyFormBase.LT("没有找到文件。"));
									notFoundDialog.Show();
									ChangeState(STATE_MAIN);
									return true;
								}
								// A raw payload becomes record 1, and the slot-0 summary is
								// updated exactly as in the packaged slot case.
								RecordStore.WriteRecord(0, 1, recv_);
								try
								{
									SecureProperty secureProperty = new SecureProperty(AppData.defSaveP_, AppData.defSaveI_, AppData.defSaveL_, AppData.defSaveS_, AppData.defSaveB_);
									secureProperty.Load(recv_);
									apdat_.sysSave_.ints[6] = 0;
									apdat_.sysSave_.strs[3] = JString.ValueOf((long)secureProperty.lngs[0]);
									apdat_.sysSave_.strs[2] = secureProperty.strs[0];
									apdat_.SaveSystem();
								}
								catch (System.Exception)
								{
								}
							}
						}
						catch (System.Exception)
						{
							// Any failure while unpacking or writing shows an error and returns to
							// the menu without offering a retry.
							Dialog dialogErr = new Dialog(0, MyFormBase.LT("失败"));
							dialogErr.SetText(MyFormBase.LT("发生了错误。"));
							dialogErr.Show();
							ChangeState(STATE_MAIN);
							return true;
						}
						Dialog doneDialog = new Dialog(0, MyFormBase.LT("结束"));
						doneDialog.SetText(MyFormBase.LT("接收完毕。"));
						doneDialog.Show();
						return Pop();
					}
					// -200 means there is no data for the code, so no retry is offered.
					if (errorCode_ == -200)
					{
						Dialog noDataDialog = new Dialog(0, MyFormBase.LT("失败"));
						noDataDialog.SetText(MyFormBase.LT("不存在指定数据。"));
						noDataDialog.Show();
						ChangeState(STATE_MAIN);
						return true;
					}
					ShowDialog(MyFormBase.LT("发生了错误，\n要重新尝试吗？"), MyFormBase.LT("是\t否"));
					return true;
				}
			}
			return true;
		}

		/// <summary>
		/// Resets the origin before and after _draw in a finally block, so an exception inside
		/// _draw cannot leave a shifted origin for the soft menu.
		/// </summary>
		public override void Draw(Graphics g)
		{
			base.Draw(g);
			apdat_.resInterface_.seb[46].DrawFrame(g, 0f, 0f, apdat_.resInterface_.img, 2, -1);
			g.SetOrigin(0, 0);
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
			// Nothing is drawn while another form is on top.
			if (!apdat_.IsTopForm(this))
			{
				return;
			}
			// The height is 48 plus 35 per slot entry and 19 per other entry; entries -1, -2 and
			// -4 give 48 + 3 * 19 = 105.
			int height = 48;
			for (int i = 0; i < commands_.Size(); i++)
			{
				string[] command = (string[])commands_.ElementAt(i);
				int commandId = JInteger.ParseInt(command[0]);
				if (commandId >= 0)
				{
					height += 35;
				}
				else
				{
					height += 19;
				}
			}
			int[] wnd = null;
			try
			{
				wnd = DrawWindow(g, 220, height, "发送存档", 6, 6, 21, 80, WNDFLAG_BOX);
			}
			catch (System.Exception)
			{
				// Fallback layout if DrawWindow throws. For height 105 the top is 120 - 52 + 15 =
				// 83 and the bottom 173, and the box runs from 89 to 152 vertically and from 16 to
				// 224 horizontally.
				wnd = new int[WNDRET_BOX_END];
				wnd[WNDRET_TOP] = 120 - height / 2 + 15;
				wnd[WNDRET_LEFT] = 10;
				wnd[WNDRET_RIGHT] = wnd[WNDRET_LEFT] + 220;
				wnd[WNDRET_BOTTOM] = wnd[WNDRET_TOP] + height - 15;
				wnd[WNDRET_BOX_LEFT] = wnd[WNDRET_LEFT] + 6;
				wnd[WNDRET_BOX_RIGHT] = wnd[WNDRET_RIGHT] - 6;
				wnd[WNDRET_BOX_TOP] = wnd[WNDRET_TOP] + 6;
				wnd[WNDRET_BOX_BOTTOM] = wnd[WNDRET_BOTTOM] - 21;
			}
			int x = wnd[WNDRET_BOX_LEFT] + 10;
			int y = 0;
			y = wnd[WNDRET_BOX_TOP] + 4;
			if (state_ == STATE_MAIN)
			{
				int lineHeight = 24;
				for (int j = 0; j < commands_.Size(); j++)
				{
					string[] command = (string[])commands_.ElementAt(j);
					bool enable = command.Length > 2;
					int commandId = JInteger.ParseInt(command[0]);
					string label = command[1];
					int left = wnd[WNDRET_BOX_LEFT] + 10;
					int width = wnd[WNDRET_BOX_RIGHT] - wnd[WNDRET_BOX_LEFT] - 20;
					int subHeight = 0;
					// A slot entry spans two rows of 24, so its highlight and touch margin add
					// subHeight.
					if (commandId >= 0)
					{
						subHeight += lineHeight;
					}
					if (select_ == j)
					{
						g.SetColor(200, 200, 255);
						g.FillRect(left - 6, y, width + 12, subHeight + lineHeight);
					}
					// The touch value 131072 | j comes back through GetTouchValue and
					// SetTouchValue, which map that type to select_.
					GameView.AddTouch(g, 3, left - 6, y, width + 12, lineHeight, 131072 | j, TouchOption.Create().Margin(0, 0, 10, subHeight + 10));
					if (enable)
					{
						g.SetColor(30, 30, 30);
					}
					else
					{
						g.SetColor(128, 128, 128);
					}
					if (commandId >= 0)
					{
						// Disabled slot labels move down 10 because their second row is not drawn.
						g.DrawString(label, x + 20, (float)(y + (enable ? 0 : 10) + lineHeight / 2), 32);
					}
					else
					{
						g.DrawString(label, x, (float)(y + lineHeight / 2), 32);
					}
					// Shows the size in kilobytes, rounded up: 1500 bytes shows 2k and 0 shows 0k,
					// while -1 hides the size.
					if (enable && JInteger.ParseInt(command[2]) != -1)
					{
						g.DrawString((JInteger.ParseInt(command[2]) + 1023) / 1024 + "k", wnd[WNDRET_BOX_RIGHT] - 10, (float)(y + lineHeight / 2), 36);
					}
					if (commandId >= 0)
					{
						int nameLeft = left + 20 + 60;
						int nameRight = wnd[WNDRET_BOX_RIGHT] - 10 - 24;
						g.DrawString(enable ? command[3] : string.Empty, nameLeft + (nameRight - nameLeft) / 2, y, 2);
					}
					if (commandId >= 0)
					{
						y += lineHeight;
						try
						{
							apdat_.resCom_.DrawSeb(g, x - 1, y - 8, 150, commandId / 10);
						}
						catch (System.Exception)
						{
						}
						if (enable)
						{
							// The date packs three zero-based parts, each shown plus one: 30512
							// gives year 3, month 5 and week 12, displayed as 4, 6 and 13.
							int date = JInteger.ParseInt(command[4]);
							int year = date / 10000;
							int month = date % 10000 / 100;
							int week = date % 100;
							g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
							g.DrawString(LF("10,,+2"), MyFormBase.LT("<0>年<1>月<2>周", StringUtil.FormatString(JString.ValueOf(year + 1), 2, ' ') + "\t" + StringUtil.FormatString(JString.ValueOf(month + 1), 2, ' ', false) + "\t" + JString.ValueOf(week + 1)), (float)(x + 24 + 66 - 72), (float)y);
							g.DrawString(MyFormBase.YEN(JLong.ParseLong(command[5])), wnd[WNDRET_BOX_RIGHT] - 10, (float)y, 4);
						}
					}
					// The cursor is drawn and animated only on the selected entry while the form
					// is active.
					if (select_ == j && Active())
					{
						try
						{
							apdat_.resCom_.seb[1].Draw(g, left - 8, y + lineHeight / 2, apdat_.resCom_.img, -1);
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
					// Each entry but the last is followed by a separator line and 3 extra pixels.
					if (j < commands_.Size() - 1)
					{
						g.SetColor(Graphics.GetColorOfRGB(206, 187, 153));
						g.DrawLine(wnd[WNDRET_BOX_LEFT] + 2, y + lineHeight + 1, wnd[WNDRET_BOX_RIGHT] - 3, y + lineHeight + 1, 1f);
						y += 3;
					}
					y += lineHeight;
				}
				y = GetBoxFooterY(wnd[WNDRET_BOX_BOTTOM]);
				g.SetColor(AppData.COLOR_WHITE);
				g.DrawString("请选择要发送的内容", 120f, (float)y, 2);
			}
			else if (state_ == STATE_SEND)
			{
				// The two progress lines are centred vertically in the box.
				y = wnd[WNDRET_BOX_TOP] + (wnd[WNDRET_BOX_BOTTOM] - wnd[WNDRET_BOX_TOP] - 28) / 2;
				Font font = g.GetFont(null);
				g.SetColor(30, 30, 30);
				string label = BririlinText.LT("存档发送中");
				string dots = string.Empty;
				// frame_ % 16 drives the dots: 0 to 4 gives none, 5 to 8 one, 9 to 12 two, and 13
				// to 15 three.
				for (int k = 4; k < frame_ % 16; k += 4)
				{
					dots += ".";
				}
				int percent = 0;
				if (taskMax_ != 0)
				{
					// Progress is finished items over taskMax_: 5 items with 2 left gives (5 - 2)
					// * 100 / 5 = 60%.
					percent = (taskMax_ - ((task_ == null) ? 0 : task_.Size())) * 100 / taskMax_;
				}
				g.DrawString(label + dots, 105f - font.StringWidthF(label) / 2f, y);
				g.DrawString(percent + "%", 105f + font.StringWidthF(label) / 2f + 19f, y);
				label = "请不要按下电源键。";
				g.DrawString(label, 120f, y + 16, 2);
			}
			else if (state_ == STATE_RECV)
			{
				y = wnd[WNDRET_BOX_TOP] + (wnd[WNDRET_BOX_BOTTOM] - wnd[WNDRET_BOX_TOP] - 28) / 2;
				Font font = g.GetFont(null);
				g.SetColor(30, 30, 30);
				string label = "数据接收中";
				string dots = string.Empty;
				for (int l = 4; l < frame_ % 16; l += 4)
				{
					dots += ".";
				}
				int percent = 0;
				if (taskMax_ != 0)
				{
					percent = (taskMax_ - ((task_ == null) ? 0 : task_.Size())) * 100 / taskMax_;
				}
				g.DrawString(label + dots, 105f - font.StringWidthF(label) / 2f, y);
				g.DrawString(percent + "%", 105f + font.StringWidthF(label) / 2f + 19f, y);
				label = "请不要按下电源键。";
				g.DrawString(label, 120f, y + 16, 2);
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

		/// <summary>
		/// Every state change goes through this method, so the soft labels always follow the
		/// softLabels_ row of the new state.
		/// </summary>
		private void ChangeState(int state)
		{
			state_ = state;
			SetSoftLabel();
		}

		private void SetSoftLabel()
		{
			int[] labels = softLabels_[state_];
			if (labels != null)
			{
				int labelLeft = labels[0];
				int labelRight = labels[1];
				SetSoftLabel(AppData.softLabels_[labelLeft], AppData.softLabels_[labelRight], null, null);
			}
		}

		/// <summary>
		/// If resCom_ is loaded, the text and buttons go to Push. Otherwise a modal Dialog is
		/// shown. When the buttons contain a tab, the answer becomes dialog_, with result 0 for
		/// answer 4 and 1 otherwise, and Update consumes it on its next call. A single button sets
		/// no dialog_.
		/// </summary>
		internal void ShowDialog(string text, string buttons)
		{
			if (apdat_.resCom_ != null)
			{
				Push(text, buttons);
				return;
			}
			int dialogType = 0;
			if (buttons.IndexOf('\t') != -1)
			{
				dialogType = 3;
			}
			Dialog dialog = new Dialog(dialogType, "信息");
			dialog.SetText(text);
			int answer = dialog.Show();
			if (dialogType == 3)
			{
				dialog_ = new SubForm(SubForm.TYPE_DIALOG);
				if (answer == 4)
				{
					dialog_.result_ = 0;
				}
				else
				{
					dialog_.result_ = 1;
				}
			}
		}

		/// <summary>
		/// Worker body. It sends or receives according to state_, records the outcome in succeed_,
		/// errorCode_ and errorText_, and signals completion by clearing th_.
		/// </summary>
		public void Run()
		{
			try
			{
				// Short pause before the first request.
				JThread.Sleep(100L);
			}
			catch (System.Threading.ThreadAbortException)
			{
			}
			bool serverError = false;
			errorCode_ = -2;
			errorText_ = null;
			try
			{
				if (state_ == STATE_SEND)
				{
					string requireUrl = Config.URL_SP + "&ver=" + 101;
					if (crashReport_)
					{
						requireUrl += "&crash=1";
					}
					// The queue is built only on the first attempt; a retry reuses whatever is
					// left.
					if (task_ == null)
					{
						MakeSendDataTask();
					}
					while (task_.Size() > 0)
					{
						object[] task = (object[])task_.ElementAt(0);
						// An item leaves the queue only after Connect returns, so a throw leaves
						// it at the head for the next retry. Clearing task[0] drops the payload
						// reference before removal.
						Http.Connect(requireUrl + "&file=" + task[1] + "&index=" + task[2] + "&date=(" + date_ + ")", (byte[])task[0], true);
						task[0] = null;
						task_.RemoveElementAt(0);
					}
				}
				else if (state_ == STATE_RECV)
				{
					string url = Config.URL_SP + "&ver=" + 101;
					if (recvDataId_.Length == 0)
					{
						url += "&load=save.bin";
					}
					else
					{
						url = url + "&load=" + recvDataId_ + ".bin";
					}
					int chunkSize = 51200;
					if (task_ == null)
					{
						// Asks for the total size first. A reply that starts with the two marker
						// bytes is an error: its second line is the code and its third the text.
						byte[] reply = Http.Connect(url + "&size=1", null, false);
						if (1 < reply.Length && reply[0] == 78 && reply[1] == 71)
						{
							string[] lines = StringUtil.Split(JString.New(reply), "\n");
							if (1 < lines.Length)
							{
								errorCode_ = JInteger.ParseInt(lines[1]);
							}
							if (2 < lines.Length)
							{
								errorText_ = lines[2];
							}
							serverError = true;
							throw new System.IO.IOException();
						}
						// The size is split into 51200-byte chunks: 120000 gives (0, 51200),
						// (51200, 51200) and (102400, 17600), so taskMax_ is 3. A size of 0 gives
						// no chunks and an empty buffer.
						int size = JInteger.ParseInt(JString.New(reply));
						task_ = new Vector();
						for (int i = 0; i < size; i += chunkSize)
						{
							int len = chunkSize;
							if (i + len > size)
							{
								len = size - i;
							}
							task_.Add(new int[2]
							{
								i,
								len
							});
						}
						taskMax_ = task_.Size();
						recv_ = new byte[size];
					}
					while (task_.Size() > 0)
					{
						int[] chunk = (int[])task_.ElementAt(0);
						byte[] reply = Http.Connect(url + "&pos=" + chunk[0] + "&len=" + chunk[1], null, false);
						if (1 < reply.Length && reply[0] == 78 && reply[1] == 71)
						{
							string[] lines = StringUtil.Split(JString.New(reply), "\n");
							if (1 < lines.Length)
							{
								errorCode_ = JInteger.ParseInt(lines[1]);
							}
							if (2 < lines.Length)
							{
								errorText_ = lines[2];
							}
							serverError = true;
							throw new System.IO.IOException();
						}
						// Copies the reply at the chunk's offset, using the reply's own length.
						JSystem.Arraycopy(reply, 0, recv_, chunk[0], reply.Length);
						task_.RemoveElementAt(0);
					}
					// Once every chunk has arrived, the server copy is deleted for a non-empty
					// code.
					if (recvDataId_.Length > 0)
					{
						Http.Connect(Config.URL_SP + "&ver=" + 101 + "&delete=" + recvDataId_ + ".bin", null, true);
					}
				}
				succeed_ = true;
			}
			catch (System.Exception exception)
			{
				// With serverError set, the code and text parsed from the reply are kept; any
				// other failure takes Http's last error code and URL instead.
				succeed_ = false;
				if (!serverError)
				{
					errorCode_ = Http.GetErrorCode();
					errorText_ = Http.GetErrorUrl();
				}
				if (Config.PRINT)
				{
					Log.Info(exception);
				}
			}
			// Cleared last, after succeed_ and the error fields, because Update treats a null th_
			// as finished.
			th_ = null;
		}

		/// <summary>
		/// Builds the upload queue for commands_[send_]: one plain-text info item, then the binary
		/// package cut into 51200-byte chunks.
		/// </summary>
		internal void MakeSendDataTask()
		{
			string[] command = (string[])commands_.ElementAt(send_);
			int commandId = JInteger.ParseInt(command[0]);
			// The info text is newline-separated key=value lines about the device, the user and
			// errors, followed by addErrorText_.
			string text = (string)("dev=" + apdat_.platform_ + "\nver=" + 101 + "\nfriend=" + BririlinService.GetInstance().GetUserId() + " " + MyFriend.GetInstance().GetFriendID() + " " + MyFriend.GetInstance().GetFriendName() + "\nroot=" + BririlinService.GetInstance().CheckRoot() + "\ncheat=" + (BririlinService.GetInstance().GetCheatCount() > 0L) + "\nminute=" + MyFriend.GetInstance().friSave_.ints[1].Get() + "\nerr=" + apdat_.sysSave_.strs[4] + "\n" + addErrorText_ + "\n");
			// A tag naming what is sent: system, all, autoN for ids 10 to 19, or saveN for the
			// others, where N is the last digit plus one.
			if (commandId == -1)
			{
				text += "system";
			}
			else if (commandId == -2)
			{
				text += "all";
			}
			else if (commandId / 10 == 1)
			{
				text = text + "auto" + (commandId % 10 + 1);
			}
			else
			{
				text = text + "save" + (commandId % 10 + 1);
			}
			BillingManager instance = BillingManager.GetInstance();
			Vector purchaseLog = instance.GetPurchaseLog();
			// Each purchase record is added on its own line.
			for (int i = 0; i < purchaseLog.Size(); i++)
			{
				PurchaseRecord purchaseRecord = (PurchaseRecord)purchaseLog.ElementAt(i);
				text = text + "\n" + purchaseRecord;
			}
			ByteListOutputStream byteListOutputStream = new ByteListOutputStream();
			// Header: four signature bytes, then 48 and APPLI_TYPE. The receive path in Update
			// checks the first four and skips the next two.
			StreamUtil.WriteByte(byteListOutputStream, 115);
			StreamUtil.WriteByte(byteListOutputStream, 97);
			StreamUtil.WriteByte(byteListOutputStream, 118);
			StreamUtil.WriteByte(byteListOutputStream, 101);
			StreamUtil.WriteByte(byteListOutputStream, 48);
			StreamUtil.WriteByte(byteListOutputStream, (sbyte)Config.APPLI_TYPE);
			// A slot sends its kind byte and its length-marked record. If the read fails, the
			// failure is noted in the text and the whole store is sent as -1 instead.
			if (commandId >= 0)
			{
				int slot = commandId % 10;
				try
				{
					byte[] record = RecordStore.ReadRecord(0, 1 + slot);
					StreamUtil.WriteByte(byteListOutputStream, (sbyte)commandId);
					StreamUtil.Write(byteListOutputStream, record, true);
				}
				catch (System.Exception ex)
				{
					text = text + "\nfailed-read[" + ex + "]";
					commandId = -1;
				}
			}
			if (commandId == -1)
			{
				// When APPLI_TYPE is 0, -1 sends scratchpad 0 as one block; otherwise it sends
				// every record of store 0, from index 0, each as its own block.
				StreamUtil.WriteByte(byteListOutputStream, (sbyte)commandId);
				if (Config.APPLI_TYPE == 0)
				{
					byte[] data = ScratchPad.ReadByteArray(0, 0, ScratchPad.GetSPSize(0));
					StreamUtil.Write(byteListOutputStream, data, true);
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
			if (commandId == -2)
			{
				// -2 sends both scratchpads as two blocks, in order 0 then 1.
				StreamUtil.WriteByte(byteListOutputStream, (sbyte)commandId);
				byte[] data = null;
				data = ScratchPad.ReadByteArray(0, 0, ScratchPad.GetSPSize(0));
				StreamUtil.Write(byteListOutputStream, data, true);
				data = null;
				data = ScratchPad.ReadByteArray(1, 0, ScratchPad.GetSPSize(1));
				StreamUtil.Write(byteListOutputStream, data, true);
			}
			int chunkSize = 51200;
			task_ = new Vector();
			// The info item always goes first, with index "0".
			task_.Add(new object[3]
			{
				StringEx.GetBytes(text),
				"info",
				"0"
			});
			int k = 0;
			// 120000 bytes give save chunks 0, 1 and 2 of 51200, 51200 and 17600 bytes; with the
			// info item, taskMax_ is 4.
			for (int l = 0; k < byteListOutputStream.Size(); l++)
			{
				int len = byteListOutputStream.Size() - k;
				if (len > chunkSize)
				{
					len = chunkSize;
				}
				task_.Add(new object[3]
				{
					byteListOutputStream.ToByteArray(k, len),
					"save",
					JString.ValueOf(l)
				});
				k += chunkSize;
			}
			taskMax_ = task_.Size();
		}

		public override int GetTouchValue(int type, int index)
		{
			// Only the upper 16 bits select the type; for 131072 the value is the selected command
			// index.
			type = (int)(type & 0xFFFF0000u);
			if (type != 131072)
			{
				return base.GetTouchValue(type, index);
			}
			return select_;
		}

		public override void SetTouchValue(int type, int value)
		{
			type = (int)(type & 0xFFFF0000u);
			if (type != 131072)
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

		/// <summary>
		/// Replaces all forms with a new SpForm built from the exception. It is marked as a crash
		/// report, so uploads add crash=1, and it also stores the bootFailed flag.
		/// </summary>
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
