/*
 * Gathers the AppData helpers: binary packing of int and bool arrays through StreamUtil, BGM and
 * sound-effect playback on resSound_ with SoundPlayer, and reads and writes of the money, score,
 * research point, stamina and resident box slots in save_ and sysSave_. Medals are delegated to
 * the MyCoin singleton. Drawing helpers cover meters, command labels and balloons, and other
 * helpers find and remove humans across several vectors. Several methods return shared scratch
 * arrays (_command_rect, drawCommand_tmp, getEvenlyDivisionArea_tmp_), so the next call overwrites
 * a result. The z-sort buffers in gameObjects_ are refilled after ClearZSortObjects resets their
 * sizes.
 */
using System;
using System.Collections.Generic;
using com.tapjoy;
using kairo.unity.io;
using kairo.unity.ui;
using kairo.unity.util;
using system.billing.ui;
using java.io;
using java.lang;
using java.util;

namespace main {
public partial class AppData : SaveRecorder {

	/// <summary>
	/// Reads an int group count, then for each group a one-byte entry count followed by that many
	/// shorts. For example, a count of 2 with counts 1 and 2 gives [[a],[b,c]], and an entry count
	/// of 0 gives an empty inner array.
	/// </summary>
	public int[][] DeserailizeMapGroupoRefs(InputStream stream)
	{
		int[][] result = null;
		
		int length = StreamUtil.ReadInt(stream);
		result = new int[length][];
		for(int i=0; i<length; i++)
		{
			int count = StreamUtil.ReadByte(stream);
			result[i] = new int[count];
			for(int j=0; j<count; j++)
			{
				result[i][j] = StreamUtil.ReadShort(stream);
			}
		}
		
		return result;
	}
	
	/// <summary>
	/// Writes the layout that DeserializeScripts reads: an int script count, then for each script
	/// an int length and its ints. Every element must be an int[] or the cast throws
	/// InvalidCastException.
	/// </summary>
	public void SerializeScripts(OutputStream os, Vector scripts)
	{
		StreamUtil.WriteInt(os, scripts.Size());
		for(int i=0; i<scripts.Size(); i++)
		{
			int[] script = (int[])scripts.ElementAt(i);
			StreamUtil.WriteInt(os, script.Length);
			for(int j=0; j<script.Length; j++)
			{
				StreamUtil.WriteInt(os, script[j]);
			}
		}
	}
	
	/// <summary>
	/// Rebuilds the scripts in the order SerializeScripts wrote them. A stored count of 0 yields an
	/// empty vector.
	/// </summary>
	public Vector<int[]> DeserializeScripts(InputStream stream)
	{
		Vector<int[]> result = new Vector<int[]>();
		
		int length = StreamUtil.ReadInt(stream);
		for(int i=0; i<length; i++)
		{
			int[] script = new int[StreamUtil.ReadInt(stream)];
			for(int j=0; j<script.Length; j++)
			{
				script[j] = StreamUtil.ReadInt(stream);
			}
			result.AddElement(script);
		}
		
		return result;
	}
	
	/// <summary>
	/// Each element must be a JInteger, or the cast throws InvalidCastException.
	/// </summary>
	public int[] IntegerVectorToIntAry(Vector ary) {
		int[] result = new int[ary.Size()];
		for(int j=0; j<result.Length; j++) {
			result[j] = ((JInteger)ary.ElementAt(j)).IntValue();
		}
		return result;
	}

	/// <summary>
	/// bgm is a direct index into resSound_.sound, while BGM lists the sound indices treated as
	/// music. With -1, every BGM entry in state 2 is stopped. Otherwise the other tracks are
	/// stopped and the requested one is played.
	/// </summary>
	public void PlayBgm(int bgm)
	{
		if(bgm == -1) // 止める
		{
			for(int i=0; i<BGM.Length; i++)
			{
				if(resSound_.sound[BGM[i]].GetState() == 2)
				{
					resSound_.sound[BGM[i]].Stop();
				}
			}
			return;
		}
		// If the requested track already reports state 2 it is left running, so repeated calls do
		// not restart it.
		if(resSound_.sound[bgm].GetState() == 2)
		{
			return;
		}
		for(int i=0; i<BGM.Length; i++)
		{
			if(resSound_.sound[BGM[i]].GetState() == 2)
			{
				resSound_.sound[BGM[i]].Stop();
			}
		}
		SoundPlayer s = SoundPlayer.GetInstance();
		s.Play(resSound_.sound[bgm]);
	}

	/// <summary>
	/// Stops the same tracks as PlayBgm(-1).
	/// </summary>
	public void StopBGM()
	{
		for(int i=0; i<BGM.Length; i++)
		{
			if(resSound_.sound[BGM[i]].GetState() == 2)
			{
				resSound_.sound[BGM[i]].Stop();
			}
		}
	}

	public void PlaySe(int se)
	{
		SoundPlayer s = SoundPlayer.GetInstance();
		s.Play(resSound_.sound[se]);
	}

	/// <summary>
	/// Passes the sound and 20 to Main.SetJingle, then plays it through the same path as a sound
	/// effect.
	/// </summary>
	public void PlayJingle(int jingle) {
		Main.SetJingle(resSound_.sound[jingle], 20);
		PlaySe(jingle);
	}

	/// <summary>
	/// A nonzero playSeTable_[i] marks sound i as queued, and playSeTime_ holds its last play time.
	/// A queued sound played within the last 150 ms is dropped. The others are sorted ascending by
	/// their queued value, and only the last two play. For example, queued values {3:5, 7:1, 9:8}
	/// sort to [7,3,9], so sounds 3 and 9 play.
	/// </summary>
	public void PlaySeFinal()
	{
		// Scratch list of candidate indices, created once and reused on every call.
		if(playSeFinal_table == null) {
			playSeFinal_table = new int[playSeTable_.Length];
		}
		int[] table = playSeFinal_table;
		
		int msTime = 150;
		long time = java.lang.JSystem.CurrentTimeMillis();
		int max = 0;
		for(int si=0; si<playSeTable_.Length; si++)
		{
			if(playSeTable_[si] == 0)
			{
				continue;
			}
			if(time - playSeTime_[si] <= msTime)
			{
				playSeTable_[si] = 0;
			}
			else
			{
				table[max] = si;
				max++;
			}
		}
		// If nothing is left to play, the method returns without resetting playSeCount_.
		if(max == 0)
		{
			return;
		}

		SoundPlayer s = SoundPlayer.GetInstance();
		// Bubble sort that swaps only on strictly greater values, so equal values keep their index
		// order.
		for(int i=0; i<max-1; i++)
		{
			for(int j=max-1; j>i; j--)
			{
				if(playSeTable_[table[j-1]] > playSeTable_[table[j]])
				{
					ArrayChange(table, j-1, j);
				}
			}
		}
		int PLAYER_MAX = 2;
		// Starts at max-2 so only the two highest-valued sounds play. ClampMin keeps the start at
		// 0 when there is a single candidate.
		int s_start = ClampMin(max - PLAYER_MAX, 0);
		for(int i=s_start; i<max; i++)
		{
			playSeTime_[table[i]] = time;
			s.Play(resSound_.sound[table[i]]);
		}
		playSeCount_ = 0;
		ArrayInit(playSeTable_, 0);
		
	}

	/// <summary>
	/// The translated default text is used only when Http reports no error text.
	/// </summary>
	public string GetHttpErrorText()
	{
		string text = Language.TranslateText("请打开联网功能，\n确认网络信号。", true);
		if(Http.GetErrorText() != null)
		{
			text = Http.GetErrorText();
		}
		return text;
	}

	public bool ShowNews(int id, string arg)
	{
		return Push(form.SubForm.MakeNews(id, arg));
	}
	
	/// <summary>
	/// The cast to uint stops lo from being sign-extended over the high word. For example, hi=1 and
	/// lo=-1 give 4294967296 + 4294967295 = 8589934591.
	/// </summary>
	public long IntsToLong(int hi, int lo)
	{
		return ((long)hi << 32) | (uint)lo;
	}
	
	/// <summary>
	/// sysSave_.lngs slots 0 to 3 back the four high-score getter and setter pairs below, each
	/// stored as a SecureLong.
	/// </summary>
	public long GetHighScore()
	{
		return (long)sysSave_.lngs[0];
	}
	
	public void SetHighScore(long score)
	{
		sysSave_.lngs[0] = (SecureLong)score;
	}
	
	public long GetNetHighScore()
	{
		return (long)sysSave_.lngs[1];
	}
	
	public void SetNetHighScore(long score)
	{
		sysSave_.lngs[1] = (SecureLong)score;
	}
	
	public long GetMoneyHighScore()
	{
		return (long)sysSave_.lngs[2];
	}
	
	public void SetMoneyHighScore(long score)
	{
		sysSave_.lngs[2] = (SecureLong)score;
	}

	public long GettMoneyNetHighScore()
	{
		return (long)sysSave_.lngs[3];
	}
	
	public void SettMoneyNetHighScore(long score)
	{
		sysSave_.lngs[3] = (SecureLong)score;
	}
	
	/// <summary>
	/// url is expected to already carry a query, since parameters are appended starting with
	/// '&amp;'. The values are concatenated as given, and date is wrapped in parentheses.
	/// </summary>
	private void Post(string url, string file, string index, string date, byte[] data)
	{
		Http.Connect(url + "&file=" + file + "&index=" + index + "&date=(" + date + ")", data, true);
	}
	
	/// <summary>
	/// Money lives in save_.lngs[0].
	/// </summary>
	public long GetMoney()
	{
		return (long)save_.lngs[0];
	}
	
	public long AddMoney(long add)
	{
		save_.lngs[0] = (SecureLong)ClampMax((long)save_.lngs[0] + add, long.MaxValue);
		return (long)save_.lngs[0];
	}
	
	/// <summary>
	/// Floors at 0, so subtracting more than is held leaves 0. For example, 100 - 150 gives 0.
	/// </summary>
	public long SubMoney(long sub)
	{
		save_.lngs[0] = (SecureLong)ClampMin((long)save_.lngs[0] - sub, 0L);
		return (long)save_.lngs[0];
	}
	
	/// <summary>
	/// Research points live in save_.ints[13]. Adding caps them at MAX_RESIDENT_STOCK and
	/// subtracting floors them at 0.
	/// </summary>
	public int GetResearchPoint()
	{
		return (int)save_.ints[13];
	}
	
	public int AddResearchPoint(int add)
	{
		save_.ints[13] = new SecureInt(ClampMax((int)save_.ints[13] + add, MAX_RESIDENT_STOCK));
		return (int)save_.ints[13];
	}
	
	public int SubResearchPoint(int sub)
	{
		save_.ints[13] = new SecureInt(ClampMin((int)save_.ints[13] - sub, 0));
		return (int)save_.ints[13];
	}
	
	/// <summary>
	/// Medals are not in save_; they are read from the MyCoin singleton.
	/// </summary>
	public int GetMedal()
	{
		system.coin.MyCoin coin = system.coin.MyCoin.GetInstance();
		return coin.GetCoin();
	}
	
	/// <summary>
	/// メダルを増加させます。
	/// </summary>
	/// <param name="add">Add.</param>
	public int AddMedal(int add, int logType = 0)
	{
		return AddMedal(add, null, logType);
	}
	
	/// <summary>
	/// メダルを増加させます。
	/// </summary>
	/// <param name="add">Add.</param>
	public int AddMedal(int add, BillingItem item)
	{
		// logType becomes 2 when a billing item is given, and 0 otherwise.
		int logType = item == null ? 0 : 2;
		return AddMedal(add, item, logType);
	}
	
	public int AddMedal(int add, BillingItem item, int logType = 0, params int[] logParams)
	{
		// Zero returns the current count without calling MyCoin or redrawing. Any other change
		// redraws every form unless frmGame_ is on top.
		if(add == 0) {
			return GetMedal();
		}
		system.coin.MyCoin coin = system.coin.MyCoin.GetInstance();
		coin.AddCoin(add, item, logType, logParams);

		// 購入完了マン演出
		form.FormManager fm = form.FormManager.GetInstance();
		if(fm.GetTopForm() != frmGame_) {
			fm.DrawAllForms();
		}
		return GetMedal();
	}
	
	public int SubMedal(int sub)
	{
		return SubMedal(sub, 0);
	}
	
	public int SubMedal(int sub, int logType, params int[] logParams)
	{
		// Zero skips the MyCoin call and the redraw, the same as in AddMedal.
		if(sub == 0) {
			return GetMedal();
		}
		int now = GetMedal();
		system.coin.MyCoin coin = system.coin.MyCoin.GetInstance();
		coin.UseCoin(sub, logType, logParams);

		// 購入完了マン演出
		form.FormManager fm = form.FormManager.GetInstance();
		if(fm.GetTopForm() != frmGame_) {
			fm.DrawAllForms();
		}
		return GetMedal();
	}

	// スタミナ

	public int GetStamina()
	{
		// Stamina is stored in save_.ints[17]. save_.ints[18] holds the accumulated recovery time,
		// which SubStamina grows and reaching the maximum resets.
		return (int)save_.ints[17];
	}

	/// <summary>
	/// 指定値を直接設定する
	/// </summary>
	/// <returns>The stamina.</returns>
	/// <param name="value">The value.</param>
	public int SetStamina(int value)
	{
		// The value is not clamped here. The recovery time is cleared only when the value exactly
		// equals GetStaminaMax().
		save_.ints[17] = (SecureInt)value;
		// 最大の場合は回復性度を初期化
		if((int)save_.ints[17] == GetStaminaMax()) save_.ints[18] = (SecureInt)0;
		return (int)save_.ints[17];
	}

	public int AddStamina(int add)
	{
		// 最大値を超えないようにする
		save_.ints[17] = (SecureInt)Clamp((int)save_.ints[17] + add, 0, GetStaminaMax());
		// 基本的には、最大値まで溜まるまで、回復時間を再計算する必要はない
		if((int)save_.ints[17] == GetStaminaMax()) save_.ints[18] = (SecureInt)0;
		return (int)save_.ints[17];
	}

	/// <summary>
	/// Does nothing when IsStaminaOff() is true. Otherwise stamina is clamped to [0, max], and the
	/// recovery time grows by sub × recovery seconds up to max × seconds. For example, with max 10,
	/// 300 s, slot 18 at 0 and sub 3, slot 18 becomes 900, and it can never exceed 3000.
	/// </summary>
	public int SubStamina(int sub)
	{
		if(IsStaminaOff()) return GetStamina();

		int before = GetStamina();
		int saveTime = (int)save_.ints[18];
		// セーブデータのスタミナを減らす
		save_.ints[17] = (SecureInt)Clamp(GetStamina() - sub, 0, GetStaminaMax());
		// スタミナ回復時間は : 消費したスタミナ × 回復秒数
		save_.ints[18] = (SecureInt)Clamp((int)save_.ints[18] + (sub * GetStaminaRecoverySecond()), 0, (GetStaminaMax() * GetStaminaRecoverySecond())); // 回復時間は最大スタミナよりは超えないように
		return (int)save_.ints[17];
	}

	/// <summary>
	/// save_.ints[20] is capped at MAX_RESIDENT_STOCK, but a negative add has no floor.
	/// </summary>
	public int AddResidentBox(int add)
	{
		save_.ints[20] = (SecureInt)ClampMax((int)save_.ints[20] + add, MAX_RESIDENT_STOCK);
		return (int)save_.ints[20];
	}

	/**
	 * 自動機能 バトルウィンドウの表示を一定間隔で起こす
	 */
	public void UpdatePassiveScript()
	{
	}


	/// <summary>
	/// Always returns true.
	/// </summary>
	public bool RemoveAllMenuForms() {
		// たまに二重に開いていることがあるため、閉じられるだけ閉じる。
		form.FormManager fm = form.FormManager.GetInstance();
		int size = fm.GetFormsNum();
		// Walks from the top index down, so popping a form does not shift the indices still to be
		// visited.
		for(int i=size-1; i>=0; i--) {
			kairo.unity.form.FormBase formBase = fm.GetForm(i);
			// Only forms whose id is 4 are cast to SubForm. Among them, only those reporting
			// IsMenu are popped.
			if(formBase.GetId() != 4) {
				continue;
			}
			form.SubForm sf = (form.SubForm)formBase;
			if(sf.IsMenu()) {
				fm.Pop(sf);
			}
		}
		return true;
	}

	/// <summary>
	/// Splits on commas and parses each piece, so "1,2,3" becomes [1,2,3].
	/// </summary>
	public static int[] GetIntArray(string src)
	{
		string[] letters = StringUtil.Split(src, ",");
		int[] result = new int[letters.Length];
		for(int i=0; i<result.Length; i++)
		{
			result[i] = JInteger.ParseInt(letters[i]);
		}
		return result;
	}

	public static int[][] GetInt2Array(string src)
	{
		// Splits rows on '&' before splitting on commas, so "1,2&3" becomes [[1,2],[3]].
		string[] lines = StringUtil.Split(src, "&");
		int[][] result = new int[lines.Length][];
		for(int i=0; i<result.Length; i++)
		{
			result[i] = GetIntArray(lines[i]);
		}
		return result;
	}

	/// <summary>
	/// Layout is an int count followed by one byte per value, 1 for true and 0 for false.
	/// SbyteArrayToBoolean reads it back.
	/// </summary>
	public byte[] BooleanToByteArray(bool[] bools)
	{
		ByteArrayOutputStream baos = new ByteArrayOutputStream();
		StreamUtil.WriteInt(baos, bools.Length);
		for(int i=0; i<bools.Length; i++)
		{
			StreamUtil.WriteByte(baos, bools[i] ? (sbyte)1 : (sbyte)0);
		}

		byte[] result = baos.ToByteArray();
		baos.Close();
		return result;
	}

	public bool[] SbyteArrayToBoolean(byte[] src)
	{
		return SbyteArrayToBoolean(src, -1);
	}
	/// <summary>
	/// A size of -1 uses the stored count. Otherwise the array has the given size and reads at most
	/// min(size, stored count) values. For example, 5 stored with size 8 leaves the last 3 false,
	/// and size 3 reads only the first 3.
	/// </summary>
	public bool[] SbyteArrayToBoolean(byte[] src, int size)
	{
		ByteArrayInputStream bais = new ByteArrayInputStream(src);
		int dataSize = StreamUtil.ReadInt(bais);
		if(size == -1) size = dataSize;
		bool[] result = new bool[size];
		for(int i=0; i<dataSize && i<result.Length; i++)
		{
			result[i] = StreamUtil.ReadByte(bais) == 1;
		}
		
		bais.Close();
		return result;
	}

	/// <summary>
	/// Layout is an int count followed by each value written with StreamUtil.WriteInt.
	/// SbyteArrayToInt reads it back.
	/// </summary>
	public byte[] IntToByteArray(int[] ints)
	{
		ByteArrayOutputStream baos = new ByteArrayOutputStream();
		StreamUtil.WriteInt(baos, ints.Length);
		for(int i=0; i<ints.Length; i++)
		{
			StreamUtil.WriteInt(baos, ints[i]);
		}
		byte[] result = baos.ToByteArray();
		baos.Close();
		return result;
	}

	public int[] SbyteArrayToInt(byte[] src)
	{
		return SbyteArrayToInt(src, -1);
	}

	/// <summary>
	/// Sizing works as in the boolean version: -1 uses the stored count, and unread slots stay 0.
	/// </summary>
	public int[] SbyteArrayToInt(byte[] src, int size)
	{
		ByteArrayInputStream bais = new ByteArrayInputStream(src);
		int dataSize = StreamUtil.ReadInt(bais);
		if(size == -1) size = dataSize;
		int[] result = new int[size];
		for(int i=0; i<dataSize && i<result.Length; i++)
		{
			result[i] = StreamUtil.ReadInt(bais);
		}
		
		bais.Close();
		return result;
	}

	/// <summary>
	/// バイナリから取得したデータリストをid順に認識させる
	/// </summary>
	/// <returns>The data list.</returns>
	/// <param name="list">List.</param>
	/// <param name="id">type</param>
	public data.BaseData[] AdjustDataList(data.BaseData[] list, int id)
	{
		// The result is indexed by id_ and has length highest id + 1. For example, ids 0 and 3
		// give length 4 with slots 1 and 2 null, and an empty list gives one null slot.
		int max = 0;
		for(int i=0; i<list.Length; i++)
		{
			if(max < list[i].id_)
			{
				max = list[i].id_;
			}
		}
		max++;
		data.BaseData[] results = null;
		// The element type of the array follows id, and only the ids listed here allocate one.
		// Storing an entry of another type throws ArrayTypeMismatchException.
		if(id == 1)		results = new data.Character[max];
		if(id == 2)		results = new data.EventData[max];
		if(id == 3)		results = new data.StageItemData[max];
		if(id == 4)		results = new data.AttackMotionData[max];
		if(id == 7)		results = new data.MapData[max];
		if(id == 8)		results = new data.MapGroupData[max];
		if(id == 12)	results = new data.SakusenData[max];
		if(id == 13)	results = new data.NouryokuData[max];
		if(id == 14)	results = new data.MapStageData[max];
		if(id == 15)	results = new data.MapEnemyData[max];
		if(id == 16)	results = new data.HonbuRankData[max];
		if(id == 17)	results = new data.LevelUpTableData[max];
		if(id == 18)	results = new data.KoseiData[max];
		if(id == 19)	results = new data.MotionData[max];
		if(id == 20)	results = new data.ZissekiData[max];
		if(id == 21)	results = new data.YuudouTextData[max];
		if(id == 22)	results = new data.HeyaData[max];

		// If two entries share an id_, the later one overwrites the earlier one.
		for(int i=0; i<list.Length; i++)
		{
			results[list[i].id_] = list[i];
		}

		return results;
	}

	/// <summary>
	/// Tests the half-open range [start, end), which wraps past midnight-style bounds when start
	/// &gt; end. For example, with start 22 and end 5, times 23 and 3 are inside and 10 is outside.
	/// When start == end, the result is always false.
	/// </summary>
	public static bool CheckTimeZone(int time, int start, int end)
	{
		if(start > end) {
			return start <= time || time < end;
		}
		else {
			return start <= time && time < end;
		}
	}


	public void DrawMeter(Graphics g, int x, int y, int value, int max, int scaleNum, bool reverse, int anchor)
	{
		// Uses a default height of 12.
		DrawMeter(g, x, y, value, max, scaleNum, reverse, anchor, 12);
	}

	/// <summary>
	/// Draws scaleNum one-pixel bars 2 px apart inside a frame scaleNum*2+3 wide. Each bar stands
	/// for max/scaleNum and is filled in proportion to the value left for it. reverse fills from
	/// the highest-index bar first.
	/// </summary>
	public void DrawMeter(Graphics g, int x, int y, int value, int max, int scaleNum, bool reverse, int anchor, int height)
	{
		y -= 2;
		// Anchor bit 4 moves x left by the full meter width. Otherwise, anchor bit 2 moves it left
		// by half the width.
		if((anchor & 4) != 0)	x -= scaleNum * 2 + 3;
		else
		if((anchor & 2) != 0)	x -= (scaleNum * 2 + 3) / 2;

		g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
		g.FillRect(x, y + 2, scaleNum * 2 + 3, height - 4);

		if(height > 8) {
			g.SetColor(Graphics.GetColorOfRGB(64, 64, 64));
			g.FillRect(x + 1, y + 3, scaleNum * 2 + 1, height - 6);
		}
		else {
			// For heights of 8 or less, the inner grey frame is skipped and the bar area is
			// enlarged by moving y up and adding 2 to height.
			y--;
			height += 2;
		}
		int s = 0;
		int e = scaleNum;
		int add = 1;
		if(reverse)
		{
			s = scaleNum - 1;
			e = -1;
			add = -1;
		}

		int scaleValue = (max / scaleNum);
		int value_ = value;
		for(int ni=s; ni!=e; ni+=add)
		{
			int hei = height - 8;
			g.SetColor(Graphics.GetColorOfRGB(32, 32, 32));
			g.FillRect(x + 2 + ni * 2, y + 4, 1, hei);
			// For example, with max 100, scaleNum 10, height 12 and value 25, scaleValue is 10 and
			// hei is 4. Bars 0 and 1 fill all 4 px, bar 2 fills 5*4/10 = 2 px, and the rest turn
			// negative and are skipped.
			int vHei = ClampMax((value_ * hei / scaleValue), hei);
			if(vHei > 0)
			{
				g.SetColor(Graphics.GetColorOfRGB(64, 255, 128));
				g.FillRect(x + 2 + ni * 2, y + 4 + hei - vHei, 1, vHei);
			}
			value_ -= scaleValue;
		}
	}

	/// <summary>
	/// Returns the first matching index. It returns -1 when there is no match or when the array is
	/// null.
	/// </summary>
	public static int SearchInteger(int[] array, int key)
	{
		if(array == null)
		{
			return -1;
		}
		for(int ni=0; ni<array.Length; ni++)
		{
			if(array[ni] == key)
			{
				return ni;
			}
		}
		return -1;
	}

	
	public game.Human SearchHuman(int chara)
	{
		return SearchHuman(chara, (Vector)humans_);
	}
	
	public game.Human SearchHuman(int chara, Vector humans)
	{
		// Matches on characterIndex_ and returns the first such human, or null when none matches.
		int index = SearchHumanIndex(chara, humans);
		if(index == -1)
		{
			return null;
		}
		return (game.Human)humans.ElementAt(index);
	}
	
	public int SearchHumanIndex(int chara)
	{
		return SearchHumanIndex(chara, (Vector)humans_);
	}
	
	public int SearchHumanIndex(int chara, Vector humans)
	{
		for(int i=0; i<humans.Size(); i++)
		{
			game.Human h = (game.Human)humans.ElementAt(i);
			if(h.characterIndex_ == chara)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// コマンドを表示する。
	/// </summary>
	/// <param name="g">Graphics</param>
	/// <param name="str">文字列</param>
	/// <param name="x">描画を始めたいX軸</param>
	/// <param name="y">描画を始めたいY軸</param>
	/// <param name="anchor">アンカー</param>
	/// <param name="active">色を変更したいかどうか</param>
	/// <param name="cursor">カーソルを表示したいかどうか</param>
	public int[] DrawCommand(Graphics g, string str, int x, int y, int anchor, bool active, int margin, bool cursor, kairo.unity.form.FormBase form, int frame) {
		// Passes the current color as activeColor, so active text keeps that color.
		return DrawCommand(g, str, x, y, anchor, active, margin, cursor, form, frame, g.GetColor());
	}
	/// <summary>
	/// When active, the label gets a COLOR_SELECT rectangle padded by margin on each side and by 1
	/// px vertically. The cursor sprite is drawn only when form is on top, and the color is
	/// restored afterwards. The returned rectangle is the shared _command_rect, so callers must
	/// copy it before the next DrawCommand call.
	/// </summary>
	public int[] DrawCommand(Graphics g, string str, int x, int y, int anchor, bool active, int margin, bool cursor, kairo.unity.form.FormBase form, int frame, int activeColor)
	{
		Font f = g.GetFont(null);
		int w = f.StringWidth(str);
		int h = f.GetHeight();
		int[] pos = Graphics.GetAnchorPosition(x, y, w, h, anchor);
		int oldColor = g.GetColor();
		if(active)
		{
			g.SetColor(COLOR_SELECT);
			g.FillRect(pos[0] - margin, pos[1] - 1, w + margin * 2, h + 2);
		}
		if(active)
		{
			g.SetColor(activeColor);
		}
		else
		{
			g.SetColor(oldColor);
		}
		g.DrawString(str, pos[0], pos[1]);
		
		if(cursor && IsTopForm(form))
		{
			resCom_.DrawSeb(g, pos[0] + w + margin + 7, pos[1] + 6, 0, frame % resCom_.seb[0].GetMaxFrame());
		}

		g.SetColor(oldColor);

		_command_rect[0] = pos[0] - margin;
		_command_rect[1] = pos[1] - 1;
		_command_rect[2] = w + margin * 2;
		_command_rect[3] = h + 2;
		return _command_rect;
	}

	/// <summary>
	/// Here w is a given width, not the text width. Anchor bit 2 adds w/2 and bit 4 adds w to x;
	/// bit 32 adds h/2 and bit 64 adds h to y. The anchor is then passed on to DrawString.
	/// </summary>
	public int[] DrawCommand(Graphics g, string str, int x, int y, int w, int anchor, bool active, int margin, bool cursor, kairo.unity.form.FormBase form, int frame) {
		Font f = g.GetFont(null);
		int h = f.GetHeight();
		int x_ = x;
		int y_ = y;
		if((anchor & 2) != 0) {
			x_ += (w / 2);
		}
		else if((anchor & 4) != 0) {
			x_ += w;
		}
		if((anchor & 32) != 0) {
			y_ += (h / 2);
		}
		else if((anchor & 64) != 0) {
			y_ += h;
		}
		int oldColor = g.GetColor();
		if(active)
		{
			g.SetColor(COLOR_SELECT);
			// The highlight is padded only on the left, starting at x - margin with width w +
			// margin. The returned rectangle uses the anchored y_.
			g.FillRect(x - margin, y - 1, w + margin, h + 2);
		}
		g.SetColor(oldColor);
		g.DrawString(str, x_, y_, anchor);

		if(cursor && IsTopForm(form))
		{
			resCom_.DrawSeb(g, x + w + margin + 7, y + 6, 0, frame % resCom_.seb[0].GetMaxFrame());
		}

		_command_rect[0] = x - margin;
		_command_rect[1] = y_ - 1;
		_command_rect[2] = w + margin;
		_command_rect[3] = h + 2;
		return _command_rect;
	}
	
	/// <summary>
	/// コマンドを表示する。
	/// </summary>
	/// <param name="g">Graphics</param>
	/// <param name="str">文字列</param>
	/// <param name="x">描画を始めたいX軸</param>
	/// <param name="y">描画を始めたいY軸</param>
	/// <param name="anchor">アンカー</param>
	/// <param name="active">色を変更したいかどうか</param>
	/// <param name="cursor">カーソルを表示したいかどうか</param>
	public int[] DrawCommand(Graphics g, string str, float x, float y, int anchor, bool active, int margin, bool cursor, kairo.unity.form.FormBase form, int frame) {
		// This float overload returns drawCommand_tmp, a different shared array from
		// _command_rect.
		Font f = g.GetFont(null);
		float w = f.StringWidthF(str);
		int h = f.GetHeight();
		float[] pos = Graphics.GetAnchorPositionF(x, y, w, h, anchor);
		int oldColor = g.GetColor();
		if(active)
		{
			g.SetColor(Graphics.GetColorOfRGB(255, 157, 187));
			// The fixed highlight reaches 4 px further on each side and 1 px further up and down
			// than the rectangle this method returns.
			g.FillRect(pos[0] - margin - 4, pos[1] - 1 - 1, w + margin * 2 + 8, h + 2 + 2);
		}
		g.SetColor(oldColor);
		g.DrawString(str, pos[0], pos[1]);

		if(cursor && IsTopForm(form))
		{
			resCom_.DrawSeb(g, pos[0] + w + margin + 7, pos[1] + 6, 0, frame % resCom_.seb[0].GetMaxFrame());
		}

		drawCommand_tmp[0] = (int)(pos[0] - margin);
		drawCommand_tmp[1] = (int)(pos[1] - 1);
		drawCommand_tmp[2] = (int)w + margin * 2;
		drawCommand_tmp[3] = h + 2;
		return drawCommand_tmp;
	}
	
	/// <summary>
	/// w is the highlight width, centred on x and independent of the text width. The cursor sits at
	/// x + w/2 + 7.
	/// </summary>
	public int[] DrawCommand(Graphics g, string str, float x, float y, float w, int anchor, bool active, bool cursor, kairo.unity.form.FormBase form, int frame) {
		Font f = g.GetFont(null);
		int h = f.GetHeight();
		float strW = f.StringWidthF(str);
		float[] pos = Graphics.GetAnchorPositionF(x, y, strW, h, anchor);
		int oldColor = g.GetColor();
		if(active)
		{
			g.SetColor(Graphics.GetColorOfRGB(255, 157, 187));
			g.FillRect(x - w / 2, pos[1] - 1, w, h + 2);
		}
		g.SetColor(oldColor);
		g.DrawString(str, pos[0], pos[1]);
		
		if(cursor && IsTopForm(form))
		{
			resCom_.DrawSeb(g, x + (w / 2) + 7, pos[1] + 6, 0, frame % resCom_.seb[0].GetMaxFrame());
		}

		drawCommand_tmp[0] = (int)(x - w / 2);
		drawCommand_tmp[1] = (int)(pos[1] - 1);
		drawCommand_tmp[2] = (int)w;
		drawCommand_tmp[3] = h + 2;
		return drawCommand_tmp;
	}
	
	public int GetMainBGM() {
		return (int)save_.ints[6];
	}

	/// <summary>
	/// ゴミを清掃すると共に、スレッド Sleepを挟む
	/// </summary>
	public static void Gc() {
		// Requests a collection, yields, and sleeps for 100 ms. Any exception from the sleep is
		// swallowed.
		JSystem.Gc();
		JThread.Yield();
		try {
			JThread.Sleep(100);
		}
		catch(System.Exception ex) {
		}
	}
	
	public void DrawFukidashiString(Graphics g, float x, float y, string text) {
		Balloon b = new Balloon(text, unchecked((int)0xFF0C45FB));
		b.Draw(g, x, y);
	}

	public void DrawFukidashi(Graphics g, int x, int y, int fukidashiId) {
		// Ids below 1000 index the prebuilt fukidashi_ balloons. Ids of 1000 and above show the
		// name of attackMotionData_[id - 1000] in a new balloon, so 1003 uses entry 3.
		if(fukidashiId < 1000) {
			fukidashi_[fukidashiId].Draw(g, (float)x, (float)y);
		}
		else {
			DrawFukidashiString(g, x, y, attackMotionData_[fukidashiId - 1000].name_);
		}
	}

	public bool CheckFukidashiPriority(int src, int dest) {
		// GetFukidashiPriority returns -1 for -1 and 0 for any other id. So this check is false
		// only when src is -1 and dest is not.
		return GetFukidashiPriority(src) >= GetFukidashiPriority(dest);
	}
	
	public int GetFukidashiPriority(int fukidashi) {
		if(fukidashi == -1) {
			return -1;
		}
		
		return 0;
	}

	/** 指定した範囲を普通に左から真ん中で等分したときのindex番目の位置を返します。 */
	public int[] GetEvenlyDivisionArea(int left, int right, int padding, int index, int max) {
		// (右の位置 - 左の位置 - ページの間から間までの幅 × (ページ数 - 1)) / ページ数
		int width = (right - left - padding * (max - 1)) / max;
		// Computes width as (right - left - padding*(max-1)) / max. For example, left 0, right
		// 100, padding 10 and max 3 give width 26, so index 1 returns [36, 62]. The remainder of
		// the division is left at the right edge, and the returned array is shared.
		getEvenlyDivisionArea_tmp_[0] = left + index * (width + padding);
		getEvenlyDivisionArea_tmp_[1] = left + index * (width + padding) + width;
		return getEvenlyDivisionArea_tmp_;
	}

    public game.Human SearchHumanId(int id)
    {
		// Matches on id_ rather than characterIndex_ and returns the first match, or null when
		// none matches.
		for (int i = 0; i < humans_.Size(); ++i)
		{
            game.Human h = humans_.ElementAt(i);
            if(h.id_ == id) {
            	return h;
            }
		}
        return null;
	}

	public void RemoveHuman(int index)
	{
		// Indexes outside humans_ are ignored.
		if(index < 0 || humans_.Size() <= index)
		{
			return;
		}
		RemoveHuman(humans_.ElementAt(index));
	}

	public void RemoveHuman(game.Human human)
	{
		// バトル中の敵も削除する
		for (int i = battleHumans_.Size()-1; i >= 0; i--)
		{
			// Other battle humans that target or lock onto the removed human are cleared before it
			// leaves the lists. Targets are cleared through SetTarget(null), and locks are cleared
			// directly.
			game.Human h = battleHumans_.ElementAt(i);
			if(h == human)
			{
				continue;
			}
			if(h.target_ == human)
			{
				h.SetTarget(null);
			}
			if(h.lock_ == human)
			{
				h.lock_ = null;
			}
		}
        // Clears any editResidents_ slot holding this human, leaving the array length unchanged.
        for(int i=0; i<editResidents_.Length; i++) {
        	if(editResidents_[i] == human) {
        		editResidents_[i] = null;
        	}
        }

		// Removes the human from residents_, friends_, battleHumans_ and humans_.
		residents_.RemoveElement(human);
		friends_.RemoveElement(human);
		battleHumans_.RemoveElement(human);
		humans_.RemoveElement(human);
	}

	/// <summary>
	/// 実行するたびにGCを回したくないときに利用する。
	/// 取得するのではなく、明示的に一度クリアする必要がある。
	/// </summary>
	public void ClearZSortObjects() {
		// Resets only the counts of lists 0 to 3. The row arrays are kept and overwritten by later
		// inserts, which avoids new allocations.
		for(int i=0; i<4; i++) {
			gameObjectSize_[i] = 0;
		}
	}
	public void ClearZSortObjects(int listId) {
		gameObjectSize_[listId] = 0;
	}

	public void InsertGameObject(int zlist, int type, int id, int depth, int seb, int frame, int x, int y) {
		// The shorter overloads default flag to 0, layer to -1 and alpha to 255.
		InsertGameObject(zlist, type, id, depth, seb, frame, x, y, 0, -1);
	}

	public void InsertGameObject(int zlist, int type, int id, int depth, int seb, int frame, int x, int y, int flag) {
		InsertGameObject(zlist, type, id, depth, seb, frame, x, y, flag, -1, 255);
	}

	public void InsertGameObject(int zlist, int type, int id, int depth, int seb, int frame, int x, int y, int flag, int layer) {
		InsertGameObject(zlist, type, id, depth, seb, frame, x, y, flag, layer, 255);
	}
	
	public void InsertGameObject(int zlist, int type, int id, int depth, int seb, int frame, int x, int y, int flag, int layer, int alpha) {
		// Each row is [type, id, depth*10, seb, frame, x, y, flag, layer, alpha]. For example,
		// depth 3 is stored as 30.
		int[][] list = gameObjects_[zlist];
		int size = gameObjectSize_[zlist];
		// When the list is full it grows by 100 rows. Existing rows are copied and the new ones
		// are given fresh int[10] arrays.
		if(list.Length <= size) {
			int[][] newList = new int[list.Length + 100][];
			for(int i=0; i<list.Length; i++) {
				newList[i] = list[i];
			}
			for(int i=list.Length; i<newList.Length; i++) {
				newList[i] = new int[10];
			}
			list = gameObjects_[zlist] = newList;
		}
		int[] n = list[size];
		n[0] = type;
		n[1] = id;
		n[2] = depth * 10;
		n[3] = seb;
		n[4] = frame;
		n[5] = x;
		n[6] = y;
		n[7] = flag;
		n[8] = layer;
		n[9] = alpha;

		gameObjectSize_[zlist]++;
	}

	public void DrawZSortObjects(Graphics g, int zlist) {
		// Passes int.MaxValue as the final argument.
		DrawZSortObjects(g, zlist, int.MaxValue);
	}

}
}
