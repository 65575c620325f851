using kairo.unity.graphics;
using kairo.unity.surface;

using System;
using java.io;
using java.util;
using game;
using data;
using main;
using system;
using system.form;
using cfg;
using surface;
using kairo.common.cfg;
using kairo.common.main;
using kairo.common.system;
using kairo.unity.ad;
using kairo.unity.form;
using kairo.unity.graph;
using kairo.unity.io;
using kairo.unity.math;
using kairo.unity.m3d4.util3d;
using kairo.unity.native;
using kairo.unity.ui;
using kairo.unity.util;
using JSystem = java.lang.JSystem;
using JString = java.lang.JString;
using JMath = java.lang.JMath;


namespace form
{
  public class DantaisenForm : MyFormBase
   {
     public const int STATE_MAIN          = 0;
     public const int STATE_FEED_IN       = 1;
     public const int STATE_FEED_OUT      = 2;
     public const int STATE_CONTINUE      = 3;
     public const int FEED_IN_OUT_FRAME   = 60;
     public const int SCR_EVENT           = 0;
     public const int SCR_WAIT            = 1;
     public const int SCR_SCENE           = 2;
     public const int SCR_SPECIAL         = 3;
     public const int PINCH_SACLE_PADDING = 40;
     public const int DLGID_TESTLIMIT     = 100;
     public const int STAGE_WAIT_FRAME    = 120;
     private const int CURSOR_HIDE_WAIT   = 40;
     private const int BG_HEIGHT          = 180;
     public const int CHARA_PANEL_WIDTH   = 60;
     public const int CHARA_PANEL_HEIGHT  = 42;
     public const int SAKUSEN_PANEL_HEIGHT = 38;
     public const int ITEM_PANEL_HEIGHT    = 38;
     public const int RESIDENT_LINE_X          = 18;
     public const int ENEMY_LINE_X          = 222;
     public const int WALK_START_OFFSET_X     = 12;
     private const int INFO_HEIGHT        = 58;
     public const int SCALE_MIN_ZENTAI  = 50;
     public const int SCALE_MAX_ZENTAI  = 20;
     public const int SCALE_MIN_DEFFALT = 50;
     public const int SCALE_MAX_DEFFALT = 200;
     public const int ATTACK_INTERVAL     = 16;
     private main.AppData        apdat_;
     private static readonly int[][] softLabels_
       = new int[][]
       { new int[2], new int[2], new int[2], new int[2] };
     private Canvas              canvas_;
     private FormManager         formMan_;
     public  int                 state_;
    // 画面サイズ
     public static int           VIEW_X = 0;
     public static int           VIEW_Y = 0;
     public static int           VIEW_W = 240;
     public static int           VIEW_H = 320 - VIEW_Y;
     public  int                 oldState_;
     private SubForm             dialog_;
     public  int                 frame_;
     public  int                 camX_;
     public  int                 camY_;
     public  int                 qCamX_;
     public  int                 qCamY_;
     private Offscreen           offGameScreen_;
     private bool                resetOffscreen_;
     private Image.Format        offscreenImageFormat_;
     public	 Vector				 script_;
     public  bool                sceneMode_;
     public  int                 select_;
     public  int                 select2_;
     public  int                 select3_;
     private int                 errFunc_;
     private int                 errLine_;
  // ダイアログ戻り時
     public  int                 result_;
  // 背景拡縮
     public  int                 scale_;
     public  int                 pinchScaleValue_;
  // タッチ用 ビルドドラッグ
     public  bool                isBuildTrack_;
     public  int                 buildDownX_;
     public  int                 buildDownY_;
     public  bool                buildLock_;
     public  int                 touchBuildDragFrame_;
     public	 bool				 touchSkip_;
     public	 bool				 touchCursorRevision_;
  // 抽選用
     public  int                 loopCounter_;
  // 秒数用 フレームあたり
     public  int                 frameSecond_;
     public  int                 nokoriSecondFrame_;
  // フラグ：敗北
     public  bool                confirmLose_;
     public  bool                clearMap_;
     public  int                 finishStageWait_;
     public  int                 nextStageWait_;
     public	 Vector<int[]>		 effect_ = new Vector<int[]>();
     private int                 cursorPressCnt_;
     private int                 cursorHideWait_;
     internal Vector3D           touchCameraSpeed_ = new Vector3D();
     internal Vector3D           touchCameraDecimal_ = new Vector3D();
     internal FastVector         touchCameraPoint_ = new FastVector();
	 internal bool				 touchDragCamera_;
	 internal bool				 touchBuildDrag_;
  // シーン表示フレームワーク
     private long 				 _time_update;
     private long				 _time_draw;
     private long				 _time_dynamics_render;
     private long				 _time_static_render;
     private InterstitialAd      interstitial_;
     private long nextTime_;
     private int fpsCount_;
     private int skipFps_;
     private int fpsAveFocus_;
     private int[] fpsAve_ = new int[5];
     private int[] getScaleRange_tmp = new int[2];
     private int scaleMin_ = SCALE_MIN_DEFFALT;
     private int scaleMax_ = SCALE_MAX_DEFFALT;
     private bool frameSkip_;
     private int aveFps_;
     private int skipCount_;
     private int frameSkipCount_;
     private int[] frameSkipList_ = new int[]{1};

     internal  long			 lastKeyTime_;
     internal  long			 diffKeyTime_;

     public DantaisenForm() : base(FormId.DANTAISEN)
     {
        apdat_        = main.AppData.GetInstance();
        canvas_       = Canvas.GetInstance();
        formMan_      = FormManager.GetInstance();
     }

     public override string ToString()
     {
        return "DantaisenForm:" + state_ + "," + errFunc_ + "," + errLine_;
     }

     public override bool Init()
     {
        base.Init();
        // ビューサイズ
        VIEW_Y = (view_.GetGameHeight() - 298) / 2;
        VIEW_W =     view_.GetGameWidth();
        VIEW_H = 260;

        canvas_.DecideKeyState();
        // スケールセット
        scale_ = 100;
        pinchScaleValue_ = 120;
        // インターフェース
        ChangeState(STATE_FEED_IN);
        // マップ情報再構築
        apdat_.stageMap_ = new game.StageMap();
        if (apdat_.save_.bins[AppData.SAVEB_BATTLE] == null || apdat_.save_.bins[AppData.SAVEB_BATTLE].Length == 0)
        {
          // [NEW]
          apdat_.battleHumans_.RemoveAllElements();
          // ステージ情報の設定
          apdat_.stageMap_.SetMap(apdat_.mapData_[(int)apdat_.save_.ints[19]], false);
          apdat_.stageMap_.Setup(false);
          apdat_.stageMap_.enemyHpFrame_ = 0;
          apdat_.stageMap_.residentHpFrame_ = 0;
          if (apdat_.stageMap_.mapData_.second_ == -1)
          {
            nokoriSecondFrame_ = apdat_.stageMap_.mapData_.second_;
          }
          else
          {
            nokoriSecondFrame_ = apdat_.stageMap_.mapData_.second_ * 20 + 20 - 1;
          }
          // 駐屯兵の配置
          if (apdat_.stageMap_.mapData_.Check(4))
          {
            Vector chs = new Vector();
            for (int i = 0; i < apdat_.characters_.Length; i++)
            {
              if (apdat_.characters_[i] == null) continue;
              if (!apdat_.characters_[i].Check(1)) continue;
              chs.AddElement(apdat_.characters_[i]);
            }
            for (int element = 0; element < 4; element++)
            {
              for (int count = 0; count < 20; count++)
              {
                int randomf = AppData.Random4battle(chs.Size());
                for (int k = 0; k < chs.Size(); k++)
                {
                  int index = (randomf + k) % chs.Size();
                  Character ch = (Character)chs.ElementAt(index);
                  if (ch.element_ != element) continue;
                  Human human0 = new Human(0, ch.id_);
                  human0.flag_ = BitUtil.On(human0.flag_, 2);
                  apdat_.humans_.AddElement(human0);
                  apdat_.battleHumans_.AddElement(human0);
                  human0.InitBattle();
                  human0.dir_ = 1;
                  apdat_.stageMap_.elementHumans_[human0.GetElement()].AddElement(human0);
                  break;
                }
              }
            }
          }
          else
          {
            for (int residentIndex = 0; residentIndex < apdat_.residents_.Size(); residentIndex ++)
            {
              Human ri = apdat_.residents_.ElementAt(residentIndex);
              Human newri = ri.AddStageItemBunshin(apdat_.stageItemData_[0], false);
              newri.InitBattle();
              newri.dir_ = 1;
              apdat_.stageMap_.elementHumans_[newri.GetElement()].AddElement(newri);
            }
            Vector friends = apdat_.GetResidentFriendList();
            for (int robotIndex = 0; robotIndex < friends.Size(); robotIndex ++)
            {
              Human ri = (Human)friends.ElementAt(robotIndex);
              Human newri = ri.AddStageItemBunshin(apdat_.stageItemData_[0], false);
              newri.InitBattle();
              newri.dir_ = 1;
              apdat_.stageMap_.elementHumans_[newri.GetElement()].AddElement(newri);
            }
          }
          // 兵隊の位置を初期化
          for (int index = 0; index < apdat_.battleHumans_.Size(); index++)
          {
            Human human = apdat_.battleHumans_.ElementAt(index);
            ChangeStateHuman(human, Human.STATE_SLEEP);
            if (human.type_ == Human.TYPE_RESIDENT)
            {
              human.x_ = -RESIDENT_LINE_X - WALK_START_OFFSET_X;
              human.y_ = 147;
            }
            else
            {
              human.x_ = VIEW_W + RESIDENT_LINE_X + WALK_START_OFFSET_X;
              human.y_ = 147;
            }
          }
          // カメラ位置を合わせる
          camX_ = AppData.Clamp(-VIEW_W / 2
          , GetCameraLeft()
          , apdat_.stageMap_.viewX_ + apdat_.stageMap_.viewW_ - VIEW_W);
          camY_ = apdat_.stageMap_.viewY_;
          // フラグ
          finishStageWait_ = STAGE_WAIT_FRAME;
          // 広告(交差広告表示クリア後)
          if ( ((int)apdat_.save_.ints[SaveDataManager.DANTAISEN_MODE_HARD]==0 && apdat_.stageMap_.mapData_.clear_)
            || ((int)apdat_.save_.ints[SaveDataManager.DANTAISEN_MODE_HARD]==1 && apdat_.stageMap_.mapData_.clearHard_)
            || ((int)apdat_.save_.ints[SaveDataManager.DANTAISEN_MODE_HARD]==2 && apdat_.stageMap_.mapData_.clearVeryHard_)) {
            bool showflag = false;
            try {
              if (!apdat_.IsSubscriptionBonus()) showflag = true;
            } catch (Exception e) {
              if (Config.PRINT) Log.Info(e);
            }
            if (showflag) {
              interstitial_ = new InterstitialAd();
              interstitial_.SetAdUnitId("YOUR_AD_UNIT_ID");
              interstitial_.Load();
              if (interstitial_ != null) {
                try {
                  interstitial_.Show();
                } catch (Exception) {
                } finally {
                  if (interstitial_ != null) interstitial_.Dispose();
                  interstitial_ = null;
                }
              }
            }
          }
        }
        else
        {
          RecordStore rs = null;
          ByteArrayInputStream bais = null;
          try
          {
            // ステージ情報の再設定
            apdat_.stageMap_ = new game.StageMap();
            bais = new ByteArrayInputStream(apdat_.save_.bins[AppData.SAVEB_BATTLE]);
            apdat_.stageMap_.Deserialize(bais);
            bais.Close();
            apdat_.save_.bins[AppData.SAVEB_BATTLE] = null;
            apdat_.stageMap_.DeserializeFinal();
          }
          finally
          {
            if (bais != null)
            {
              bais.Close();
            }
            bais = null;
            if (rs != null)
            {
              rs.CloseRecordStore();
            }
            rs = null;
          }
        }
        InitOffscreen();
        script_ = new Vector();
        SetTouchValue(0x60000, GetTouchValue(0x60000, 0));
        // セーブを実行
        try
        {
          system.BririlinService.GetInstance().SaveAll();
        }
        catch (Exception e)
        {
          if (Config.PRINT)
          {
            Log.Info(e);
          }
          Push(SubForm.MakeDialog(LT("<0>【<1>】", LT("保存失败") + "\t" + apdat_.saveLine_)));
        }
        // ダエンタイセン用BGM
        apdat_.resSound_.sound[Sound.BGM_DANTAISEN].SetLoop(Sound.LOOP_INFINITE);
        apdat_.PlayBgm(Sound.BGM_DANTAISEN);
        apdat_.bgm_ = apdat_.stageMap_.GetBGM();
        
        if ((int)apdat_.save_.ints[SaveDataManager.SUB_IMAGE_QUALITY] == 0)
        {
          SetRenderTextureFormat(Image.Format.RGB565);
        }
        else
        {
          SetRenderTextureFormat(Image.Format.RGBA8888);
        }
        // オフスクリーンを作成
        offGameScreen_ = Offscreen.CreateOffscreen(RenderGameScreen
            , StaticRender, GameScreenLayout
            , 0);
        return true;
     }

     public void GameScreenLayout(out int width, out int height, out Image.Format format, out Image.Filter filterMode)
     {
       width = view_.GetGameWidth();
       height = view_.GetGameHeight();
       format = offscreenImageFormat_;
       filterMode = Image.Filter.NEAREST;
     }

     public void SetRenderTextureFormat(Image.Format format)
     {
       var renderTextureFormat =
           format == Image.Format.RGBA4444  ? 
           UnityEngine.RenderTextureFormat.ARGB4444 : 
           format == Image.Format.ARGB8888  ? 
           UnityEngine.RenderTextureFormat.ARGB32 : 
           format == Image.Format.RGB565  ? 
           UnityEngine.RenderTextureFormat.RGB565 : 
           UnityEngine.RenderTextureFormat.ARGB32 ;
       if (!UnityEngine.SystemInfo.SupportsRenderTextureFormat(renderTextureFormat))
       {
         offscreenImageFormat_ = Image.Format.RGBA8888;
         Log.Println("RenderTextureFormat " + format + " is unsupported.");
       }
       else
       {
         offscreenImageFormat_ = format;
       }
       if (Config.DEBUG)
       {
         KairoPlugin.ShowToast("RenderTextureFormat = " + offscreenImageFormat_, 0 );
       }
     }

     public bool StaticRender(Graphics g, Offscreen offscreen)
     {
       long _time = JSystem.CurrentTimeMillis();
       UpdateOffscreen();
       apdat_.DrawZSortObjects(g
       , 1, int.MaxValue);
        // 戦況表示仮
       g.SetColor(AppData.COLOR_WHITE);
       g.FillRect(RESIDENT_LINE_X, INFO_HEIGHT + 54, 2, 63);
       g.FillRect(ENEMY_LINE_X - 2, INFO_HEIGHT + 54, 2, 63);
       // 背景のパーツを描画
       apdat_.resInterface_.seb[59].DrawFrame(g, 0, BG_HEIGHT, apdat_.resInterface_.img, 1);
       apdat_.resInterface_.seb[64].DrawFrame(g, 0, BG_HEIGHT + CHARA_PANEL_HEIGHT, apdat_.resInterface_.img, 0);
       // 再描画フラグを解除
       resetOffscreen_ = false;
       _time_static_render = JSystem.CurrentTimeMillis() - _time;
        return true;
     }

     public bool RenderGameScreen(Graphics g, Offscreen offscreen)
     {
       if ( !apdat_.IsTopForm(this) && !offscreen.IsEmpty && !resetOffscreen_ && !formMan_.IsCapturing())
       {
         return false;
       }
        // 速度計測開始
        long _time = JSystem.CurrentTimeMillis();
       bool showScene = !sceneMode_;
       int orgVW = VIEW_W;
       int orgVH = VIEW_H;
       int viewX = VIEW_X - camX_;
       int viewY = VIEW_Y - camY_;
       var meshManager = g.GetMeshManager();
       try {
        // 画面サイズ設定
        VIEW_W = GetGameWidth();
        VIEW_H = GetGameHeight();
       offscreen.SetStaticsTransform(viewX, viewY, 0, 1f, 1f);
       offscreen.SetDynamicsTransform(viewX, viewY, 0, 1f, 1f);
       g.SetCameraDepth(0);
        // 静止画面を描画
        if (resetOffscreen_)
        {
          offscreen.RenderStatics();
        }
        meshManager.SetDepthLayer(0);
        MakeZSortMain(g);
        apdat_.DrawZSortObjects(g
            , 0
            , 17);
       meshManager.SetDepthLayer(1);
        // バトル描画
       DrawHPGauge(g, state_ == STATE_FEED_IN ? -1 : nokoriSecondFrame_);
       // エフェクト描画(マップ共通／バトル固有)
       apdat_.DrawEffect(g, 0, 0, 2147475455, apdat_.effect_);
       apdat_.DrawEffect(g, camX_, camY_, 10240, effect_);
        }
        catch (Exception t) {
          Log.Info(t);
        }
        finally {
          VIEW_W = orgVW;
          VIEW_H = orgVH;
        }
        // 速度計測終了
        _time_dynamics_render = JSystem.CurrentTimeMillis() - _time;
       return true;
     }

     private void DrawHPGauge(Graphics g, int nokoriSecondFrame)
     {
       int hpX = camX_;
       int hpY = VIEW_Y;
       hpY = 0;
        // ゲージ背景
       apdat_.resGame_.seb[32].DrawFrame(g, hpX, hpY + 6, apdat_.resGame_.img, 0, 0);
        // 残敵数
       int enemyHP = apdat_.stageMap_.GetStageEnemiesTotalHP(apdat_.stageMap_.stageIndex_);
       int enemyMaxHP = apdat_.stageMap_.GetStageEnemiesTotalHPMax(apdat_.stageMap_.stageIndex_);
       int residentMaxHP = apdat_.stageMap_.GetStageResidentsTotalHPMaxDantaisen();
       int residentHP = apdat_.stageMap_.GetStageResidentsTotalHPDantaisen();
       int enemyRight = 128;
       int enemyHP2 = Graph.Easing(apdat_.stageMap_.enemyOldHp_,enemyHP,25,25 - apdat_.stageMap_.enemyHpFrame_,50);
       int gaugeWidth = 91;
       if (enemyHP2 > 0)
       {
         int dataEnemyW = gaugeWidth * enemyHP * 100 / enemyMaxHP / 100;
         int dataEnemyW2 = gaugeWidth * apdat_.stageMap_.enemyOldHp_ * 100 / enemyMaxHP / 100;
         if (dataEnemyW == 0 && enemyHP > 0)
         {
           dataEnemyW = 1;
         }
         int colorType = 3;
         if (state_ == STATE_FEED_IN)
         {
           int t2 = frame_ - 20;
           if (t2 < 0)
           {
             t2 = 0;
           }
            dataEnemyW = Graph.Easing(0, dataEnemyW, 40, t2, 80);
         }
         else
         {
           if (apdat_.stageMap_.enemyHpFrame_ > 0)
           {
             dataEnemyW = Graph.Easing(dataEnemyW2,dataEnemyW,25,25 - apdat_.stageMap_.enemyHpFrame_,50);
           }
           // 赤ゲージ
           if (enemyHP2 * 100 / enemyMaxHP < 50)
           {
             colorType = 4;
           }
         }
         g.PushImageClip(hpX + enemyRight, 0, dataEnemyW, VIEW_H);
         apdat_.resGame_.seb[32].DrawFrame(g, hpX, hpY + 6, apdat_.resGame_.img, 0, colorType);
         g.PopImageClip();
       }
        // 味方数
       int residentRight = 18 + 3;
       int residentHP2 = Graph.Easing(apdat_.stageMap_.residentOldHp_,residentHP,25,25 - apdat_.stageMap_.residentHpFrame_,50);
       int dataResidentW = gaugeWidth * residentHP * 100 / residentMaxHP / 100;
       int dataResidentW2 = gaugeWidth * apdat_.stageMap_.residentOldHp_ * 100 / residentMaxHP / 100;
       if (dataResidentW == 0 && residentHP > 0)
       {
         dataResidentW = 1;
       }
       int colorType2 = 1;
       if (state_ == STATE_FEED_IN)
       {
         int t2 = frame_ - 20;
         if (t2 < 0)
         {
           t2 = 0;
         }
          dataResidentW = Graph.Easing(0, dataResidentW, 40, t2, 80);
       }
       else
       {
         if (apdat_.stageMap_.residentHpFrame_ > 0)
         {
           dataResidentW = Graph.Easing(dataResidentW2,dataResidentW,25,25 - apdat_.stageMap_.residentHpFrame_,50);
         }
         // 赤ゲージ
         if (residentHP2 * 100 / residentMaxHP < 50)
         {
           colorType2 = 2;
         }
       }
       if (residentHP2 > 0)
       {
         g.PushImageClip(hpX + residentRight + gaugeWidth - dataResidentW, 0, dataResidentW, VIEW_H);
         apdat_.resGame_.seb[32].DrawFrame(g, hpX, hpY + 6, apdat_.resGame_.img, 0, colorType2);
         g.PopImageClip();
       }
       apdat_.resCom_.seb[126].DrawFrame(g, hpX + 3, hpY + 27, apdat_.resCom_.img, 0);
       AppData.DrawStringBold(g, "COST", hpX + 3 + 1 + 12, hpY + 27 + 1, AppData.COLOR_WHITE, AppData.COLOR_BLUE, 1, 10);
       AppData.DrawFillGaugeBar(g, hpX + 3 + 1 + 12 + 18, hpY + 27 + 1, 70, 10, apdat_.stageMap_.cost_, apdat_.GetCostMax(), AppData.COLOR_WHITE, AppData.COLOR_BLUE, AppData.COLOR_BLACK);
       apdat_.DrawNumImage(g, 20, "", apdat_.stageMap_.cost_, "", hpX + 3 + 1 + 12 + 18 + 70 + 2, hpY + 27 + 1, AppData.NUMTYPE_RIGHT, 1);
       if (nokoriSecondFrame_ != -1)
       {
         int framNo = 7;
         if (nokoriSecondFrame_ / 20 <= 30)
         {
           framNo = 6;
         }
         apdat_.DrawNumImage(g, framNo, StringUtil.FormatString(JString.ValueOf(nokoriSecondFrame_ / 20), 3, '0'), hpX + 108, hpY + 11);
       }
     }

     private void DrawBottomBar(Graphics g)
     {
       int y = VIEW_Y + 180;
       bool modeChangeable = state_ == STATE_MAIN;
       bool areaTouch = state_ == STATE_MAIN;
       bool stateTouch = state_ == STATE_MAIN;
       bool isFinish = IsStageFinish();

       for (int element = 0;element < 4;element ++)
       {
         int x = element * 60;
         int _y = y;
         Human human = GetNextHuman((int)apdat_.save_.ints[SaveDataManager.SAKUSEN_COST], (int)apdat_.save_.ints[SaveDataManager.SAKUSEN_LEVEL], element);
         int dantaisenCount = 0;
         for (int i = 0; i < apdat_.stageMap_.elementHumans_[element].Size(); i++) {
           Human h0 = apdat_.stageMap_.elementHumans_[element].ElementAt(i);
           if (h0.type_ != Human.TYPE_RESIDENT) continue;
           if (h0.GetHp() <= 0) continue;
           if (h0.state_ != Human.STATE_SLEEP) continue;
           dantaisenCount ++;
         }
        // コスト不足 → 使用不可
         bool enable = modeChangeable;
         if (human == null) enable = false;
         if (human != null && apdat_.stageMap_.cost_ < human.GetCharacter().GetStarHyouzi()) enable = false;
         if (!enable)
         {
           g.SetRenderMode(Graphics.TRANS_NONE, 128, 127);
         }
        // 背景デザイン
         int[] rect = DrawElementCommand(g, x, _y, element);
         if (human != null)
         {
          // 行動単位のイメージ定形キャラクタ
           int cx = rect[0] + 12;
           int cy = rect[1] + 17;
           Character ch = human.GetCharacter();
           ch.DrawBustup(g, cx, cy);
          // レベル
           apdat_.resCom_.seb[50].DrawFrame(
           g, x + 26, _y + 5 - 7, apdat_.resCom_.img, 1);
           apdat_.resCom_.seb[164].DrawFrame(
           g, x + 30, _y + 10, apdat_.resCom_.img, 0);
           apdat_.DrawNumImage(
           g, 8
           , "", human.GetLevel(), ""
           , x + 30 + 10, _y + 9, AppData.NUMTYPE_RIGHT, 1);
          // COST
           AppData.DrawStringBold(
           g, "COST", x + 9, _y + 19, AppData.COLOR_WHITE, AppData.COLOR_BLUE, 1, 9);
           int numCol = 32;
           if (apdat_.stageMap_.cost_ < human.GetCharacter().GetStarHyouzi()) {
             numCol = 33;
           }
           apdat_.resCom_.seb[161].DrawFrame(
           g, x + 30, _y + 18, apdat_.resCom_.img, 2);
           apdat_.DrawNumImage(
           g, numCol
           , "", human.GetCharacter().GetStarHyouzi(), ""
           , x + 30 + 10, _y + 18, AppData.NUMTYPE_RIGHT, 1);
         }
        // 待機中の単位
         apdat_.resCom_.seb[29].DrawFrame(
         g, x + 4 + 4, _y + 27, apdat_.resCom_.img, 0);
         int framNo = 20;
         if (dantaisenCount <= 0)
         {
           framNo = 22;
         }
         apdat_.DrawNumImage(g, framNo, "", dantaisenCount, AppData.NUM_NIN, x + 3 + 30 + 6, _y + 27, AppData.NUMTYPE_RIGHT, 2);
         if (!enable)
         {
           g.SetRenderMode(Graphics.TRANS_NONE, 255, 0);
         }
        // 電力足りない
         if (human != null && apdat_.stageMap_.cost_ < human.GetCharacter().GetStarHyouzi())
         {
           apdat_.DrawFukidashi(g, rect[0] + rect[2] / 2, rect[1], 10);
         }
         // 編成単位をタッチ可能とする
         if (enable && !isFinish)
         {
             GameView.AddTouch(g, 32, rect[0], rect[1], rect[2], rect[3], 0x20000 | 100 + element, TouchOption.Create().Margin(0, 0, 0, 0));
         }
       }
        // 作戦コスト
       if (!modeChangeable)
       {
         g.SetRenderMode(Graphics.TRANS_NONE, 128, 127);
       }
       int fw = 41; int fh = 22;
       int sakusen_x = 0; int sakusen_y = y + CHARA_PANEL_HEIGHT;
       // 作戦元情
       int width = VIEW_W;
       int height = SAKUSEN_PANEL_HEIGHT;
       g.PushFont(10);
       g.SetColor(111, 174, 255);
       g.DrawString("出击序", sakusen_x + 2, sakusen_y + 2);
       int[] rect_A0 = AppData.DrawListBox(g, sakusen_x + 35, sakusen_y + 13, fw, fh, (int)apdat_.save_.ints[SaveDataManager.SAKUSEN_COST] == 0, false);
       int[] rect_A1 = AppData.DrawListBox(g, sakusen_x + 35 + fw - 1, sakusen_y + 13, fw, fh, (int)apdat_.save_.ints[SaveDataManager.SAKUSEN_COST] == 1, false);
       if (modeChangeable)
       {
         GameView.AddTouch(g, 32, rect_A0[0], rect_A0[1], rect_A0[2], rect_A0[3], 0x20000 | 200, TouchOption.Create().Margin(0, 0, 0, 0));
         GameView.AddTouch(g, 32, rect_A1[0], rect_A1[1], rect_A1[2], rect_A1[3], 0x20000 | 201, TouchOption.Create().Margin(0, 0, 0, 0));
       }
       TextLayout.Draw(g, AppData.DANTAISEN_SAKUSEN_NAME_COST[0], rect_A0[0], rect_A0[1], rect_A0[2], rect_A0[3], AppData.COLOR_BLACK, 0, 34);
       TextLayout.Draw(g, AppData.DANTAISEN_SAKUSEN_NAME_COST[1], rect_A1[0], rect_A1[1], rect_A1[2], rect_A1[3], AppData.COLOR_BLACK, 0, 34);
       g.SetColor(212, 255, 62);
       g.DrawString("COST", sakusen_x + 2, rect_A0[1] + rect_A0[3] / 2, 32);
       // 段隊 取捨
       rect_A0 = AppData.DrawListBox(g, sakusen_x + 154, sakusen_y + 13, fw, fh, (int)apdat_.save_.ints[SaveDataManager.SAKUSEN_LEVEL] == 0, false);
       rect_A1 = AppData.DrawListBox(g, sakusen_x + 154 + fw - 1, sakusen_y + 13, fw, fh, (int)apdat_.save_.ints[SaveDataManager.SAKUSEN_LEVEL] == 1, false);
       if (modeChangeable)
       {
         GameView.AddTouch(g, 32, rect_A0[0], rect_A0[1], rect_A0[2], rect_A0[3], 0x20000 | 300, TouchOption.Create().Margin(0, 0, 0, 0));
         GameView.AddTouch(g, 32, rect_A1[0], rect_A1[1], rect_A1[2], rect_A1[3], 0x20000 | 301, TouchOption.Create().Margin(0, 0, 0, 0));
       }
       TextLayout.Draw(g, AppData.DANTAISEN_SAKUSEN_NAME_COST[0], rect_A0[0], rect_A0[1], rect_A0[2], rect_A0[3], AppData.COLOR_BLACK, 0, 34);
       TextLayout.Draw(g, AppData.DANTAISEN_SAKUSEN_NAME_COST[1], rect_A1[0], rect_A1[1], rect_A1[2], rect_A1[3], AppData.COLOR_BLACK, 0, 34);
       g.SetColor(212, 255, 62);
       g.DrawString("等级", sakusen_x + 122, rect_A0[1] + rect_A0[3] / 2, 32);
       g.PopFont();
       if (!modeChangeable)
       {
         g.SetRenderMode(Graphics.TRANS_NONE, 255, 0);
       }
        // 速見表
       int[] panelRect = apdat_.resInterface_.seb[139].GetSprite(0, 0);
       if ((int)apdat_.save_.ints[SaveDataManager.SUB_IMAGE_QUALITY] != 0)
       {
         if (GameView.GetInstance().CheckTouch(55))
         {
           g.SetRenderMode(Graphics.BLEND_ADD, 255, 255);
         }
       }
       if (sakusen_y + height + 4 + panelRect[5] > view_.GetGameHeight())
       {
         apdat_.resInterface_.seb[139].DrawFrame(g,VIEW_W - panelRect[4], VIEW_Y + BG_HEIGHT  - panelRect[5] - 2, apdat_.resInterface_.img, 0);
         GameView.AddTouch(g, 55, VIEW_W - panelRect[4],VIEW_Y + BG_HEIGHT - panelRect[5] - 2,panelRect[4],panelRect[5],18, TouchOption.Create(8).Margin(10,10,10,0));
       }
       else
       {
         apdat_.resInterface_.seb[139].DrawFrame(g,(VIEW_W - panelRect[4]) / 2, sakusen_y + height + 4, apdat_.resInterface_.img, 0);
         GameView.AddTouch(g, 55, (VIEW_W - panelRect[4]) / 2, sakusen_y + height + 4,panelRect[4],panelRect[5],18, TouchOption.Create(8).Margin(10,10,4,10));
       }
       if (GameView.GetInstance().CheckTouch(55))
       {
         g.SetRenderMode(Graphics.TRANS_NONE, 255, 0);
       }
     }

     public int[] DrawElementCommand(Graphics g, int x, int y, int element)
     {
       apdat_.resInterface_.seb[112].DrawFrame(g, x, y, apdat_.resInterface_.img, element);
       return new int[]{x, y, apdat_.resInterface_.seb[112].GetBoundingRect()[2], apdat_.resInterface_.seb[112].GetBoundingRect()[3]};
     }

     public void ResetOffscreen()
     {
       resetOffscreen_ = true;
     }

     public void InitOffscreen()
     {
       ResetOffscreen();
     }

     public int[] GetFirstScript()
     {
       if (script_.Size() == 0) return null;
       return (int[])script_.FirstElement();
     }

     public void ClearScript()
     {
       script_.RemoveAllElements();
     }

     public void AddCommandWait(int wait)
     {
       script_.AddElement(new int[]{SCR_WAIT, wait});
     }

     public void AddCommandEvent(int evtId)
     {
       script_.AddElement(new int[]{SCR_EVENT, evtId});
     }

     public void AddCommandScene(int on)
     {
       script_.AddElement(new int[]{SCR_SCENE, on});
     }

     public void AddCommandSpecial(int[] arg)
     {
       if (arg == null) arg = new int[0];
       int[] com = new int[1 + arg.Length];
       com[0] = SCR_SPECIAL;
       if (arg.Length > 0)
         JSystem.Arraycopy(arg, 0, com, 1, arg.Length);
       script_.AddElement(com);
     }

     public void Script()
     {
       while (script_.Size() > 0)
       {
         int[] com = GetFirstScript();
         int opc = com[0];
         if (opc == SCR_WAIT)
         {
           Push(SubForm.MakeWait(com[1]));
           script_.RemoveElementAt(0);
         }
         else if (opc == SCR_EVENT)
         {
           apdat_.ExecEvent(com[1], (string)apdat_.save_.strs[0], null);
           script_.RemoveElementAt(0);
         }
         else if (opc == SCR_SCENE)
         {
           sceneMode_ = com[1] == 1;
           script_.RemoveElementAt(0);
           continue;
         }
         break;
       }
     }

     public override bool Update()
     {
       base.Update();

       VIEW_W =     view_.GetGameWidth()  - VIEW_X;
       VIEW_H =     view_.GetGameHeight() - VIEW_Y;

       if (Config.DEBUG_CMD_DEV && canvas_.CheckKeyPulse(1))
       {
         return formMan_.Push(new DebugForm());
       }

       if (dialog_ != null && dialog_.dialogId_ == DLGID_TESTLIMIT)
       {
         formMan_.RemoveAllForms();
         string pkgName = IApplication.GetCurrentApp().GetPackageName();
         pkgName = java.lang.StringEx.SubstringJ(pkgName, 0, java.lang.StringEx.Length(pkgName) - 1/*最後の文字が n→ja へ変更されることへの対応*/);
         Canvas.OpenBrowser("market://details?id="
             + pkgName + "&referrer=utm_source%3Dappli%26utm_medium%3Dhouse_ad%26utm_content%3D" + pkgName + "_lite%26utm_campaign%3Dbanner");
         return true;
       }
       // 動作速度
       int frames = 1;
       if (frames == 1)
       {
         CheckFpsBoost();
         frameSkipCount_ = (frameSkipCount_ + 1) % frameSkipList_.Length;
         frames = frameSkipList_[frameSkipCount_];
       }
       if (state_ != STATE_MAIN)
       {
         frames = 1;
       }
       if (Config.DEBUG_FAST && canvas_.CheckKeyState(16))
       {
         frames = 1 * 20;
         if (canvas_.CheckKeyState(32))
         {
           frames *= 20;
         }
       }
       if (Config.DEBUG_FAST && canvas_.CheckKeyState(32))
       {
         frames = 4;
         if (canvas_.CheckKeyState(32))
         {
           frames *= 2;
         }
       }
       if (Config.DEBUG_FAST && canvas_.CheckKeyState(128) && update_ % 20 != 0)
       {
         return true;
       }
       // 高速化購入
       if (GameView.GetInstance().CheckTouch(55))
       {
         if (apdat_.IsSubscriptionBonus()) {
           frames = 2;
         } else if (!clearMap_) {
          // 購入画面への遷移中は処理を行わない
           BillingForm billForm = new BillingForm(2);
           billForm.kounyuuMode_ = 1;
           billForm.mode_        = 1;
           return Push(billForm);
         }
       }
       bool sleep = false;
       if (sleep)
       {
         frames = 1;
       }
       long _beginTime = JSystem.CurrentTimeMillis();
       for (int count = 0; count < frames; count++)
       {
         if (count == 0 || Active())
         {
           _update(count, sleep);
         }
       }
       _time_update = JSystem.CurrentTimeMillis() - _beginTime;
       return true;
     }

     private bool _update(int frameCount, bool skip)
     {
       errFunc_ = 1; errLine_ = 0;
        // BGM継続ループ
       if (apdat_.resSound_.sound[Sound.BGM_DANTAISEN].GetState() == Sound.STATE_END_OF_MEDIA)
       {
         apdat_.PlayBgm(apdat_.bgm_);
       }
        // 戻りダイアログ処理
       if (dialog_ != null)
       {
         if (dialog_.type_ == SubForm.TYPE_STAGE_RESULT)
         {
           ChangeState(STATE_FEED_OUT);
         }
         else if (dialog_.type_ == SubForm.TYPE_MENU_TYUUDAN)
         {
           if (dialog_.result_ == 0)
           {
             apdat_.PlayJingle(Sound.JINGLE_COMBINATION);
             ChangeState(STATE_FEED_OUT);
           }
         }
         dialog_ = null;
       }
       errLine_ = 10;
       // 遅延ダイアログを一つづつ表示
       if ( apdat_.delayForms_.Size() > 0)
       {
         dialog_ = apdat_.delayForms_.LastElement();
         apdat_.delayForms_.RemoveElement(dialog_);
         return Push(dialog_);
       }
       errLine_ = 30;
       // フレーム
       frame_ = (frame_ + 1) % int.MaxValue;
       errLine_ = 80;
       apdat_.UpdatePassiveScript();
       // コンポーネントの活性状態を判定
       if (frameCount > 0 && formMan_.GetTopForm() != this)
       {
         return false;
       }
        if (frameCount == 0)
       {
         long now = JSystem.CurrentTimeMillis();
         diffKeyTime_ = AppData.Clamp(now - lastKeyTime_, 0L, 1000L);
         lastKeyTime_ = now;
         apdat_.drawCounter_ = ( apdat_.drawCounter_ + 1) % int.MaxValue;
       }
       errLine_ = 130;
       if (state_ == STATE_MAIN)
       {
         if (!apdat_.CheckAlreadyEvent(50))
         {
           apdat_.ExecEvent(50, null, null);
         }
          // スクリプト
         Script();
          // エフェクトの更新
         int effectIndexMax = int.MaxValue;
         apdat_.UpdateEffect(apdat_.effect_, effectIndexMax);
         apdat_.UpdateEffect(effect_, effectIndexMax);
         // 秒数管理用
         frameSecond_ ++;
         // 操作
         Control();
         bool lose = IsLose();
         if (!lose && !IsStageFinish() && nokoriSecondFrame_ > 0)
         {
           nokoriSecondFrame_ --;
         }
          // 全滅フラグON
         if (lose && confirmLose_)
         {
           ChangeState(STATE_FEED_OUT);
         }
         else if (lose && !confirmLose_)
         {
          // 待機してから撤退
           if (finishStageWait_ == STAGE_WAIT_FRAME)
           {
             apdat_.PlayJingle(Sound.JINGLE_COMBINATION);
           }
           finishStageWait_ --;
           if (finishStageWait_ <= 0)
           {
             confirmLose_ = true;
           }
         }
         if (IsStageFinish()) {
           nextStageWait_ ++;
         }
         // 全滅したら終了フラグON
         if (IsStageFinish() && nextStageWait_ > 10)
         {
           if (!clearMap_)
           {
             apdat_.PlayJingle(Sound.JINGLE_SUCCESS);
           }
           clearMap_ = true;
           if (finishStageWait_ > 0) {
             finishStageWait_ --;
             if (finishStageWait_ <= 0) {
               dialog_ = new SubForm(SubForm.TYPE_STAGE_RESULT);
               return Push(dialog_);
             }
           }
         }
         if (frameCount == 0) {
           apdat_.resCom_.seb[0].Frame();
           apdat_.resCom_.seb[1].Frame();
         }
         if (frameCount == 0)
         {
          // 編成選択
           if (canvas_.CheckKeyPulse(1048576))
           {
             if (select_ == 1000)
             {
               dialog_ = new SubForm(SubForm.TYPE_MENU_TYUUDAN);
               return Push(dialog_);
             }
             else if (select_ == 200)
             {
               apdat_.save_.ints[SaveDataManager.SAKUSEN_COST] = (SecureInt)0;
             }
             else if (select_ == 201)
             {
               apdat_.save_.ints[SaveDataManager.SAKUSEN_COST] = (SecureInt)1;
             }
             else if (select_ == 300)
             {
               apdat_.save_.ints[SaveDataManager.SAKUSEN_LEVEL] = (SecureInt)0;
             }
             else if (select_ == 301)
             {
               apdat_.save_.ints[SaveDataManager.SAKUSEN_LEVEL] = (SecureInt)1;
             }
             else
             {
               int element = select_ - 100;
               if (element >= 0 && element < 4)
               {
                 Human human = GetNextHuman((int)apdat_.save_.ints[SaveDataManager.SAKUSEN_COST], (int)apdat_.save_.ints[SaveDataManager.SAKUSEN_LEVEL], element);
                 if (apdat_.stageMap_.cost_ >= human.GetCharacter().GetStarHyouzi())
                 {
                   apdat_.stageMap_.cost_ = AppData.ClampMin(apdat_.stageMap_.cost_ - human.GetCharacter().GetStarHyouzi(), 0);
                   // 配置開始
                   human.ChangeState(Human.STATE_WALK);
                 }
               }
             }
           }
           if (apdat_.IsPushSoftLabel(30))
           {
             apdat_.RemoveAllSubForms();
             return true;
           }
           if (apdat_.IsPushSoftLabel(3))
           {
             return Pop();
           }
         }
       }
       else if (state_ == STATE_FEED_IN || state_ == STATE_CONTINUE)
       {
         if (frame_ >= FEED_IN_OUT_FRAME + 5)
         {
           ChangeState(STATE_MAIN);
         }
       }
       else if (state_ == STATE_FEED_OUT)
       {
         if (frame_ >= FEED_IN_OUT_FRAME)
         {
           return Pop();
         }
       }
       errFunc_ = -1; errLine_ = -1;
       return true;
     }

     public void UpdateOffscreen()
     {
       int viewX = VIEW_X - camX_;
       int viewY = VIEW_Y - camY_;
       viewX = 0;
       viewY = 0;
       apdat_.ClearZSortObjects(1);
        // 最初のステージ
       int mapX = -240;
       int lastBGSeb = -1;
       int fgSeb = int.MaxValue;
       for (int i = 0; i < apdat_.stageMap_.stageList_.Size(); i++)
       {
         MapStageData mapStage = (MapStageData)apdat_.stageMap_.stageList_.ElementAt(i);
         int stageH = 240;
         int bgSeb = mapStage.bgSeb_;
         if (apdat_.stageMap_.mapData_.type_ == MapData.TYPE_INFINITE)
         {
           bgSeb = 8;
         }
         mapX = i * 240;
         // タイルを描画
         for (int j = mapX + stageH, _mapX = mapX; _mapX < j; _mapX += 240)
         {
           int drawX = _mapX + viewX;
           int drawY = viewY;
           int rot = 0;
           int opacity = 255;
           int no = 0;
           if (bgSeb != -1)
           {
             apdat_.InsertGameObject(1, 8, 0, -10, bgSeb, no, drawX, drawY, rot, -1, opacity);
           }
         }
         lastBGSeb = bgSeb;
       }
     }

     public void MakeZSortMain(Graphics g)
     {
       bool enableEffect = (int)apdat_.save_.ints[SaveDataManager.SUB_IMAGE_QUALITY] != 0;
       bool showScene = !sceneMode_;
       int orgVW = VIEW_W;
       int orgVH = VIEW_H;
       int viewX = VIEW_X - camX_;
       int viewY = VIEW_Y - camY_;
       int stageLeft = apdat_.stageMap_.GetStageLeft();
       int viewW2 = VIEW_W;
       for (int i = 0; i < apdat_.battleHumans_.Size(); i++)
       {
         Human human0 = apdat_.battleHumans_.ElementAt(i);
         human0.draw_ = false;
         int x = (int)human0.x_ - 40;
         int y = (int)human0.y_ - (int)human0.z_ - 80;
         int w = 80;
         int h = 85;
         if (VIEW_X <= viewX + x + w
               && VIEW_Y <= viewY + y + h
               && VIEW_X + VIEW_W >= viewX + x
               && VIEW_Y + VIEW_H >= viewY + y )
         {
           if (human0.type_ == Human.TYPE_RESIDENT
               || (human0.type_ == Human.TYPE_ENEMY && stageLeft <= (human0.x_) && stageLeft + viewW2 >= (human0.x_ )))
           {
             human0.draw_ = true;
             human0.RecordPosition();
           }
         }
         human0.UpdatePaintInfo(0, 0);
         human0.paintInfo_[0][0] = 19;
       }
       errLine_ = 100;
       apdat_.ClearZSortObjects(3);
       apdat_.ClearZSortObjects(0);
       apdat_.ClearZSortObjects(2);
       if (apdat_.stageMap_.comboFever_) {
         int _step = (int)apdat_.save_.ints[SaveDataManager.BATTLE_COMBO_STEP];
         int _rate = Graph.Easing(0, 255, 20, StageMap.COMBO_MAX[_step] - (int)apdat_.save_.ints[SaveDataManager.BATTLE_COMBO_NUM], 0);
         if ((int)apdat_.save_.ints[SaveDataManager.BATTLE_COMBO_NUM] < 20) {
           _rate = Graph.Easing(0, 255, 20, (int)apdat_.save_.ints[SaveDataManager.BATTLE_COMBO_NUM], 0);
         }
         apdat_.InsertGameObject(0, 2, 0, -9, 129, 0, camX_, 147, 0, -1, _rate);
         int camcome_w = apdat_.resGame_.seb[130].GetBoundingRect()[2];
         int cweight1 = (frame_ * 40) % camcome_w;
         apdat_.InsertGameObject(0, 2, 0, -8, 130, 0, camX_ - cweight1, 147, 0, -1, _rate);
       }
       for (int i = 0; i < apdat_.battleHumans_.Size(); i++)
       {
         Human human0 = apdat_.battleHumans_.ElementAt(i);
         Character ch0 = human0.GetCharacter();
         // （人型）人間移動のパラメータ
         human0.UpdateParameter();
         if (human0.draw_ == false) continue;
         // 隠れキャラクタ
         if (human0.paintInfo_[0][3] == -1) continue;
         // 敵で他画面のキャラクタ
         if (human0.type_ == Human.TYPE_ENEMY
             && human0.stageIndex_ != apdat_.stageMap_.stageIndex_) continue;
         // 敵で左右外のキャラクタ
         if (human0.type_ == Human.TYPE_ENEMY)
         {
           if (human0.x_ < apdat_.stageMap_.GetStageLeft() - ch0.GetBodyWidth()) continue;
           if (human0.x_ > apdat_.stageMap_.GetStageLeft() + 240 + ch0.GetBodyWidth()) continue;
         }
         int drawX = human0.GetDrawX();
         int drawY = human0.GetDrawY();
         drawX = 60 * 2;
         drawY = 60 * 2;
         // (範囲外判定)
         int[] bounds = null;
         bounds = human0.GetBoundingRect();
         // 画面外にでなければ
         if (KairoMath.CheckHitRect(VIEW_X, VIEW_Y, VIEW_W, VIEW_H, viewX + bounds[0], viewY + bounds[1], bounds[2], bounds[3]) && human0.Visible())
         {
         for (int j = 0; j < human0.paintNum_; j ++) {
           int[] info = human0.paintInfo_[j];
           if (info[1] == -1)
           {
             info[1] = i;
           }
           // 不透明度
           int opacity = 255;
           // 色調
           int colorType = 0;
           apdat_.InsertGameObject(3, 18, info[1], info[2], info[3], info[4], info[5], info[6], colorType, -1, opacity);
           apdat_.InsertGameObject(0, info[0], info[1], info[2], info[3], info[4], info[5], info[6], 0, -1, 255);
           // HPマーク
           if (human0.GetHp() > 0 && human0.type_ == Human.TYPE_ENEMY) {
             apdat_.InsertGameObject(0, 7, human0.id_, info[2] + 1, 143, human0.GetElement(), info[5], info[6] - (int)human0.z_, 0, -1, 0);
           }
         }
         }
         // 吹き出し
         if (human0.fukidashiNo_ != -1 && state_ == STATE_MAIN && showScene && MyConfig.drawFukidashi_) {
           int fkDrawX = human0.paintInfo_[0][5];
           int fkDrawY = human0.paintInfo_[0][6] - (int)human0.z_ - human0.GetCharacter().height_;
           apdat_.InsertGameObject(0, 0, human0.fukidashiTime_, drawY + 60, 0, human0.fukidashiNo_, fkDrawX, fkDrawY);
         }
       }
       Human residentFirst = null;
       Human enemyFirst = null;
       if (apdat_.stageMap_.queueResident_.Size() > 0)
       {
         residentFirst = apdat_.stageMap_.queueResident_.FirstElement();
       }
       if (apdat_.stageMap_.queueEnemy_.Size() > 0)
       {
         enemyFirst = apdat_.stageMap_.queueEnemy_.FirstElement();
       }
       int exX = int.MaxValue;
       int exY = int.MaxValue;
       if (residentFirst != null)
       {
         exX = (int)residentFirst.x_ + 30;
         exY = (int)residentFirst.y_;
       }
       else if (enemyFirst != null)
       {
         exX = (int)enemyFirst.x_ - 30;
         exY = (int)enemyFirst.y_;
       }
       if (exX != int.MaxValue)
       {
         // 爆発
         int explosionFrame = apdat_.stageMap_.battleEffectFrame_ / 16 % apdat_.resGame_.seb[112].GetMaxFrame();
         // 攻撃
         Human attacker = residentFirst;
         if (attacker != null) {
           for (int j = 0; j < attacker.paintNum_; j ++) {
             int[] info = attacker.paintInfo_[j];
             if (info[1] == -1)
             {
               info[1] = apdat_.battleHumans_.IndexOf(attacker);
             }
             int seb0 = GetHumanAttackSeb(attacker);
             int pose0 = GetHumanAttackFrame(attacker);
             int offsetY0 = 10;
             int offsetZ0 = -20;
             int offsetClip0 = 0;
             if (explosionFrame % 2 != 0)
             {
               offsetY0 = 4;
               offsetZ0 = -10;
               offsetClip0 = 5;
             }
             if (apdat_.stageMap_.residentInterval_ > apdat_.stageMap_.enemyInterval_)
             {
               seb0 = attacker.GetCharacter().GetSebDamage();
               pose0 = 0;
             }
            apdat_.InsertGameObject(0, info[0], info[1], info[2] - offsetClip0, seb0, pose0, info[5] + offsetY0, info[6] + offsetZ0, 0, -1, 255);
            }
          }
         attacker = enemyFirst;
         if (attacker != null) {
           for (int j = 0; j < attacker.paintNum_; j ++) {
             int[] info = attacker.paintInfo_[j];
             if (info[1] == -1)
             {
               info[1] = apdat_.battleHumans_.IndexOf(attacker);
             }
             int seb0 = GetHumanAttackSeb(attacker);
             int pose0 = GetHumanAttackFrame(attacker);
             int offsetY0 = -10;
             int offsetZ0 = -20;
             int offsetClip0 = 5;
             if (explosionFrame % 2 == 0)
             {
               offsetY0 -= 4;
               offsetZ0 = -10;
               offsetClip0 = 0;
             }
             if (apdat_.stageMap_.residentInterval_ <= apdat_.stageMap_.enemyInterval_)
             {
               seb0 = attacker.GetCharacter().GetSebDamage();
               pose0 = 0;
             }
             seb0 ++;
             apdat_.InsertGameObject(0, info[0], info[1], info[2] + offsetClip0, seb0, pose0, info[5] + offsetY0, info[6] + offsetZ0, 0, -1, 255);
           }
         }
         // 爆発効果
         apdat_.InsertGameObject(0, 200, 0, 123, 112, explosionFrame, exX, exY + 20 + 16, 0);
       }
       // バレットの描画
       for (int i = 0; i < apdat_.stageMap_.ballets_.Size(); i++)
       {
         Ballet ballet0 = (Ballet)apdat_.stageMap_.ballets_.ElementAt(i);
         int bdrawX = (int)ballet0.x_;
         int bdrawY = (int)(ballet0.y_ - ballet0.z_);
         int bseb = ballet0.GetSeb();
         if (bseb == -1) continue;
         int bpos = ballet0.GetAnimFrame();
         int bop = 255;
         int bcol = 0;
         AttackMotionData motionData = (AttackMotionData)apdat_.attackMotionData_[ballet0.attackId_];
         if (ballet0.state_ == 0)
         {
           if (motionData.balletType_ == 4)
           {
             int[] brect = apdat_.GetBRectSeb(apdat_.resCom_.seb[bseb], bdrawX, bdrawY, bpos);
             if (KairoMath.CheckHitRect(VIEW_X, VIEW_Y, VIEW_W, VIEW_H, viewX + brect[0], viewY + brect[1], brect[2], brect[3]))
             {
               apdat_.InsertGameObject(0, 3, i, (int)ballet0.y_ + 10 + 240, bseb, bpos, bdrawX, bdrawY, bcol, -1, bop);
             }
           }
           else
           {
             int[] brect = apdat_.GetBRectSeb(apdat_.resBody_.seb[bseb], bdrawX, bdrawY, bpos);
             if (KairoMath.CheckHitRect(VIEW_X, VIEW_Y, VIEW_W, VIEW_H, viewX + brect[0], viewY + brect[1], brect[2], brect[3]))
             {
               apdat_.InsertGameObject(0, 14, i, (int)ballet0.y_ + 10, bseb, bpos, bdrawX, bdrawY, bcol, -1, bop);
             }
           }
         }
         else if (ballet0.state_ == 1)
         {
           int[] brect = apdat_.GetBRectSeb(apdat_.resGame_.seb[109], bdrawX, bdrawY, ballet0.frame_);
           if (KairoMath.CheckHitRect(VIEW_X, VIEW_Y, VIEW_W, VIEW_H, viewX + brect[0], viewY + brect[1], brect[2], brect[3]))
           {
             apdat_.InsertGameObject(0, 2, i, (int)ballet0.y_ + 10, 109, ballet0.frame_, bdrawX, bdrawY, bcol, -1, bop);
           }
         }
       }
       // 人物表示
       apdat_.DrawZSortObjects(g, 3, int.MaxValue);
       apdat_.DrawZSortObjects(g, 0, BitUtil.Off(int.MaxValue, 112));
       g.SetRenderMode(Graphics.BLEND_ADD, 96, 159);
       apdat_.DrawZSortObjects(g, 2, 8320);
       g.SetRenderMode(Graphics.TRANS_NONE, 255, 0);
       apdat_.DrawZSortObjects(g, 0, 112);
       // エフェクト
       if (state_ != STATE_FEED_OUT)
       {
         apdat_.DrawZSortObjects(g, 0, 1);
         apdat_.DrawEffect(g, 0, 0, 4096, effect_);
       }
     }

     public override void Draw(Graphics g)
     {
       base.Draw(g);
       // 演出中は描画スキップ
       bool scriptMode = false;
       for (int i = FormManager.GetInstance().GetFormIndex(this), count = FormManager.GetInstance().GetFormsNum() - 1; count > i; count --)
       {
         FormBase formBase = FormManager.GetInstance().GetForm(count);
         if (formBase.GetId() != FormId.SUBFORM)
         {
           scriptMode = true;
           break;
         }
         else
         {
           SubForm subForm = (SubForm)formBase;
           if (SubForm.configData_[subForm.type_][3] != -1)
           {
             scriptMode = true;
             break;
           }
         }
       }
       if (scriptMode) return;
       long _beginTime = JSystem.CurrentTimeMillis();
       int clampedScale = AppData.Clamp(scale_, GetScaleMin(), GetScaleMax() + PINCH_SACLE_PADDING);
       if (clampedScale != scale_)
       {
         SetScale(clampedScale);
       }
       g.BeginGLRender(true);
       try
       {
         _draw(g);
       }
       catch (Exception e)
       {
         if (Config.DEBUG) Log.Info("errLine=" + errLine_, null);
         throw e;
       }
       if (apdat_.IsTopForm(this)) apdat_.DrawAutoSaveInfo(g);
       g.EndGLRender(false);
       // ソフトラベルを描画
       apdat_.DrawSoftMenu(g, canvas_.GetSoftLabelL(), canvas_.GetSoftLabelR());
       _time_draw = JSystem.CurrentTimeMillis() - _beginTime;
       if (Config.SHOW_DEBUG && (GamePad.debugButtonMode_ == 1) && !formMan_.IsCapturing()) {
		   apdat_.DrawNumImage(g, 30, JString.ValueOf(_time_update), 2, 66);
		   apdat_.DrawNumImage(g, 30, JString.ValueOf(_time_draw), 2, 75);
		   apdat_.DrawNumImage(g, 30, JString.ValueOf(_time_dynamics_render), 2, 84);
		   apdat_.DrawNumImage(g, 30, JString.ValueOf(_time_static_render), 2, 93);
       }
     }

     public void _draw(Graphics g)
     {
       errFunc_ = 2; errLine_ = 0;
       bool enableEffect = (int)apdat_.save_.ints[SaveDataManager.SUB_IMAGE_QUALITY] != 0;
       bool showScene = !sceneMode_;
       int viewX = VIEW_X - camX_;
       int viewY = VIEW_Y - camY_;
       int sh = apdat_.resInterface_.seb[50].GetBoundingRect(6)[3];
        g.ClipRect(VIEW_X, 0, VIEW_W, VIEW_Y, true);
        apdat_.resInterface_.seb[50].DrawFrame(g, VIEW_X, 0, apdat_.resInterface_.img, 6);
        g.PopClip();
        g.DrawImage(offGameScreen_.Image, VIEW_X, VIEW_Y, VIEW_X, VIEW_Y, 240, 260);
        g.ClipRect(VIEW_X, VIEW_Y + BG_HEIGHT + CHARA_PANEL_HEIGHT + SAKUSEN_PANEL_HEIGHT, VIEW_W, view_.GetGameHeight() - (VIEW_Y + BG_HEIGHT + CHARA_PANEL_HEIGHT + SAKUSEN_PANEL_HEIGHT), true);
        apdat_.resInterface_.seb[50].DrawFrame(g, VIEW_X, view_.GetGameHeight() - sh, apdat_.resInterface_.img, 6);
        g.PopClip();
       // フェード
       if (state_ == STATE_FEED_IN)
       {
         int t = AppData.Clamp(4 * frame_, 0, 255);
         g.SetRenderMode(Graphics.BLEND_ADD, 255 - t, t);
         g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
         g.FillRect(VIEW_X, VIEW_Y, VIEW_W, 180 + 6);
         g.SetRenderMode(Graphics.TRANS_NONE, 255, 0);
       }
       else if (state_ == STATE_FEED_OUT)
       {
         int t = AppData.Clamp(5 * frame_, 0, 255);
         g.SetRenderMode(Graphics.BLEND_ADD, t, 255 - t);
         g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
         g.FillRect(VIEW_X, VIEW_Y, VIEW_W, 180 + 6);
         g.SetRenderMode(Graphics.TRANS_NONE, 255, 0);
       }
       if (state_ == STATE_FEED_IN && frame_ >= 20)
       {
         int cgframe = frame_ - 20;
         int[][] sprites = apdat_.resGame_.seb[20].GetSprites(0);
         for (int i = 0; i < sprites.Length; i ++) {
           if (cgframe >= i * 6) {
             int[] sprite = sprites[i];
             int aged = cgframe - i * 6;
             int opMax = 10;
             int op = 255 / opMax * aged;
             if (op > 255) op = 255;
             int qDrawX = VIEW_X + 32;
             int qDrawY = VIEW_Y + 93 - 20;
             int wScale = sprite[4];
             int hScale = sprite[5];
             if (aged < opMax) {
               wScale = wScale * (100 + ((opMax - aged) * 8)) / 100;
               hScale = hScale * (100 + ((opMax - aged) * 8)) / 100;
               qDrawX -= (wScale - sprite[4]) / 2;
               qDrawY -= (hScale - sprite[5]) / 2;
             }
             g.SetRenderMode(Graphics.BLEND_ADD, op, 255 - op);
             apdat_.DrawSebScale(g, qDrawX, qDrawY, wScale, hScale, apdat_.resGame_.seb[20], 0, i, sprite[2], sprite[3], sprite[4], sprite[5]);
             apdat_.resGame_.seb[20].DrawFrame(g, VIEW_X + 32, VIEW_Y + 93 - 20, apdat_.resGame_.img, 0, i);
             g.SetRenderMode(Graphics.TRANS_NONE, 255, 0);
           }
         }
       }
       if (IsLose() && formMan_.GetTopForm() == this && clearMap_ == false && finishStageWait_ < STAGE_WAIT_FRAME - 40)
       {
         int cgframe = STAGE_WAIT_FRAME - 40 - finishStageWait_;
         int[][] sprites = apdat_.resGame_.seb[18].GetSprites(0);
         for (int i = sprites.Length - 1; i >= 0; i --) {
           int[] sprite = sprites[i];
           int qDrawX = VIEW_X + Graph.Easing(sprite[6], 0, 40, cgframe, 50) * (sprite[6] < 0 ? 1 : -1);
           int qDrawY = VIEW_Y + 93 - 20;
           int _op = Graph.Easing(5, 255, 40, cgframe, -80);
           g.SetRenderMode(Graphics.BLEND_ADD, _op, 255 - _op);
           apdat_.resGame_.seb[18].DrawFrame(g, qDrawX, qDrawY, apdat_.resGame_.img, 0, i);
           g.SetRenderMode(Graphics.TRANS_NONE, 255, 0);
         }
       }
       if (state_ == STATE_MAIN && formMan_.GetTopForm() == this && clearMap_ == true && nextStageWait_ > 10 && !IsLose())
       {
         int cgframe = nextStageWait_ - 10;
         int[][] sprites = apdat_.resGame_.seb[19].GetSprites(0);
         for (int i = 0; i < sprites.Length; i ++) {
           if (cgframe >= i * 4) {
             int[] sprite = sprites[i];
             int aged = cgframe - i * 4;
             int opMax = 8;
             int op = 255 / opMax * aged;
             if (op > 255) op = 255;
             int qDrawX = VIEW_X + 34 + Graph.Easing(80, 0, opMax, aged, 100);
             int qDrawY = VIEW_Y + 93 - 20;
             if (aged >= opMax && aged < opMax + 10) {
               int flash = 19 * (10 - (aged - opMax));
               if (flash > 192) flash = 192;
               int wScale = sprite[4];
               int hScale = sprite[5];
               int qDrawX2 = qDrawX;
               int qDrawY2 = qDrawY;
               wScale = wScale * (100 + ((aged - opMax) * 10)) / 100;
               hScale = hScale * (100 + ((aged - opMax) * 10)) / 100;
               qDrawX2 -= (wScale - sprite[4]) / 2;
               qDrawY2 -= (hScale - sprite[5]) / 2;
               g.SetRenderMode(Graphics.BLEND_ADD, flash, 255 - flash);
               apdat_.DrawSebScale(g, qDrawX2, qDrawY2, wScale, hScale, apdat_.resGame_.seb[19], 0, i, sprite[2], sprite[3], sprite[4], sprite[5]);
               g.SetRenderMode(Graphics.TRANS_NONE, 255, 0);
             }
             g.SetRenderMode(Graphics.BLEND_ADD, op, 255 - op);
             apdat_.resGame_.seb[19].DrawFrame(g, qDrawX, qDrawY, apdat_.resGame_.img, 0, i);
             g.SetRenderMode(Graphics.TRANS_NONE, 255, 0);
           }
         }
       }
       DrawBottomBar(g);
        // スキップボタン
       apdat_.resInterface_.seb[77].DrawFrame(g, VIEW_W - 30, VIEW_Y + 40, apdat_.resInterface_.img, 0);
       GameView.AddTouch(g, 54, VIEW_W - 30, VIEW_Y + 40, 30, 30, 0x20000 | 1000, TouchOption.Create(8).Margin(0, 0, 0, 0));
       errFunc_ = -1; errLine_ = -1;
     }
     public override bool Resume()
     {
       base.Resume();
       return true;
     }

     public override bool Finish()
     {
       base.Finish();
       if (offGameScreen_ != null) offGameScreen_.Dispose();
       offGameScreen_ = null;
      // ステージ情報はクリアしてOK
       apdat_.stageMap_.Dispose();
       apdat_.stageMap_ = null;
      // ロード情報もリアルタイムに削除してOK
       apdat_.save_.bins[AppData.SAVEB_BATTLE] = null;
      // フィールド上のキャラを削除
       for (int i = apdat_.battleHumans_.Size() - 1; i >= 0; i --) {
         Human human0 = apdat_.battleHumans_.ElementAt(i);
         apdat_.RemoveHuman(human0);
       }
       apdat_.battleHumans_.RemoveAllElements();
       // セーブを実行
       try
       {
         system.BririlinService.GetInstance().SaveAll();
       }
       catch (Exception e)
       {
         if (Config.PRINT)
         {
           Log.Info(e);
         }
         Push(SubForm.MakeDialog(LT("<0>【<1>】", LT("保存失败") + "\t" + apdat_.saveLine_)));
       }
       return true;
     }

    public void ChangeState(int state)
    {
      SetStateSoftLabel(state);
      frame_ = 0;
      select_ = 0;
      dialog_ = null;
      state_  = state;
    }

    public void SetStateSoftLabel(int state) {
      int[] labels = softLabels_[state];
      if (labels != null) {
        int labelLeft  = labels[0];
        int labelRight = labels[1];
        SetSoftLabel(AppData.softLabels_[labelLeft], AppData.softLabels_[labelRight], null, null);
      }
    }

    public override int GetTouchValue(int type, int index)
    {
      type = (int)(type & 0xffff0000L);
      if (type == 0x20000)
      {
        return select_;
      }
      if (type == 0xc0000)
      {
        return select2_;
      }
      return base.GetTouchValue(type, index);
    }

    public override void SetTouchValue(int type, int value)
    {
      type = (int)(type & 0xffff0000L);
      if (type == 0x20000)
      {
        select_ = value;
        return;
      }
      if (type == 0xc0000)
      {
        select2_ = value;
        return;
      }
      base.SetTouchValue(type, value);
    }

    public override bool OnTouchEvent(TouchEvent e)
    {
      errFunc_ = 10; errLine_ = 0;
      if (e.component.id == 17)
      {
        OnTouchCamera(e.type, e.component.value, e);
        return false;
      }
      errFunc_ = -1; errLine_ = -1;
      return true;
    }

    public void OnTouchCamera(int type, int v, TouchEvent e)
    {
      errFunc_ = 11; errLine_ = 0;
      TouchComponent c = e.component;
      int[] data = null;
      int px = camX_ + e.x * 100 / scale_;
      int py = camY_ + (e.y - VIEW_Y) * 100 / scale_;
      float dx = e.dx * 100 / scale_;
      float dy = e.dy * 100 / scale_;
      switch (type)
      {
        case 0:
          errLine_ = 10;
          touchCameraPoint_.RemoveAllElements();
          touchCameraSpeed_.Set(0, 0, 0);
          touchDragCamera_ = true;
          touchBuildDrag_ = false;
          cursorHideWait_ = 0;
          buildDownX_ = e.x;
          buildDownY_ = e.y;
          isBuildTrack_ = false;
          buildLock_ = true;
          touchBuildDragFrame_ = 0;
          break;
        // ドラッグ
        case 8:
          if (UnityEngine.Input.touchCount >= 2) break;
          errLine_ = 20;
          // タッチ位置が近ければビルドは抑制
          if (buildLock_ && JMath.Abs(buildDownX_ - e.x) < 4 && JMath.Abs(buildDownY_ - e.y) < 4)
          {
            break;
          }
          buildLock_ = false;
          if (touchDragCamera_)
          {
            // スクロールしたらタッチ位置からフォーカス位置に補正
            if (touchCursorRevision_)
            {
              SetCursor(camX_ + GetGameWidth() / 2, camY_ + GetGameHeight() / 2);
              touchCursorRevision_ = false;
            }
            if (dx * dx + dy * dy > 25 * 25) touchSkip_ = true;
            cursorHideWait_ = 0;
            SetCameraPosition(camX_ - (int)dx, camY_ - (int)dy);
          }
          if (touchBuildDrag_)
          {
            apdat_.save_.ints[SaveDataManager.SAVE_INDEX_CURSOR_X] = (SecureInt)px;
            apdat_.save_.ints[SaveDataManager.SAVE_INDEX_CURSOR_Y] = (SecureInt)py;
            touchCursorRevision_ = true;
          }
          // 保存は軌跡の最大5まで
          data = null;
          if (touchCameraPoint_.Size() < 5)
          {
            data = new int[]{(int)dx, (int)dy};
          }
          else
          {
            data = (int[])touchCameraPoint_.LastElement();
            data[0] = (int)dx;
            data[1] = (int)dy;
            touchCameraPoint_.RemoveElementAt(touchCameraPoint_.Size() - 1);
          }
          touchCameraPoint_.InsertElementAt(data, 0);
          break;
        // タップダウン
        case 5:
          errLine_ = 30;
          break;
        // タップアップ
        case 1:
          errLine_ = 40;
          if (touchCameraPoint_.Size() > 0 && touchDragCamera_)
          {
            int[] data0 = (int[])touchCameraPoint_.FirstElement();
            int dx0 = (int)dx - data0[0];
            int dy0 = (int)dy - data0[1];
            int length = dx0 * dx0 + dy0 * dy0;
            if (length <= 9)
            {
              touchCameraSpeed_.Set(0, 0, 0);
            }
            else
            {
              touchCameraSpeed_.Set(dx0, 0, dy0);
            }
            touchCameraDecimal_.Set(0, 0, 0);
          }
          touchDragCamera_ = false;
          break;
        // ズーム
        case 12:
          errLine_ = 50;
          touchBuildDrag_ = false;
          pinchScaleValue_ = AppData.Clamp(pinchScaleValue_ + e.pinch, GetScaleMin(), GetScaleMax() + PINCH_SACLE_PADDING);
          int s = pinchScaleValue_;
          if (s > 100)
          {
            s = AppData.ClampMin(s - PINCH_SACLE_PADDING, 100);
          }
          SetScale(s);
          touchDragCamera_ = false;
          break;
        case 6:
          break;
      }
      errFunc_ = -1; errLine_ = -1;
    }

    public void SetCameraPosition(int x, int y)
    {
      int viewX = apdat_.gakkou_.GetViewX() + apdat_.gakkou_.GetViewWidth();
      int viewY = apdat_.gakkou_.GetViewY() + apdat_.gakkou_.GetViewHeight();
      camX_ = AppData.Clamp(x
          , apdat_.gakkou_.GetViewX()
          , viewX - GetGameWidth());
      camY_ = AppData.ClampMin(y
          , apdat_.gakkou_.GetViewY());
      camY_ = AppData.ClampMax(camY_
          , viewY - GetGameHeight());
      apdat_.save_.ints[SaveDataManager.SAVE_INDEX_CURSOR_X] = (SecureInt)(camX_ + (GetGameWidth() / 2));
      apdat_.save_.ints[SaveDataManager.SAVE_INDEX_CURSOR_Y] = (SecureInt)(camY_ + (GetGameHeight() / 2));
    }

    private int[] GetScaleRange()
    {
      getScaleRange_tmp[0] = GetScaleMin();
      getScaleRange_tmp[1] = GetScaleMax();
      return getScaleRange_tmp;
    }

    private int GetScaleMin()
    {
      return scaleMin_;
    }

    private int GetScaleMax()
    {
      return scaleMax_;
    }

    private void SetScale(int scale)
    {
      int[] rangeData = GetScaleRange();
      scale = AppData.Clamp(scale, rangeData[0], rangeData[1]);
      if (scale == scale_)
      {
        return;
      }

      int befW = GetGameWidth();
      int befH = GetGameHeight();
      scale_ = scale;
      // 拡縮によってカメラ位置がオーバーフローしないように修正
      SetCameraPosition(camX_ - (GetGameWidth() - befW) / 2, camY_ - (GetGameHeight() - befH) / 2);
      ResetOffscreen();
    }

    public int GetGameWidth()
    {
      return (view_.GetGameWidth() - VIEW_X) * 100 / scale_;
    }

    public int GetGameHeight()
    {
      return (view_.GetGameHeight() - VIEW_Y) * 100 / scale_;
    }

    public int GetViewOffsetX()
    {
      return VIEW_X - camX_;
    }

    public int GetViewOffsetY()
    {
      return VIEW_Y - camY_;
    }

    public void InitFpsBoost()
    {
      nextTime_      = 0;
      fpsCount_      = 0;
      skipFps_       = 0;
      fpsAveFocus_   = 0;
      fpsAve_        = new int[5];
      frameSkip_   = false;
      aveFps_      = 0;
      skipCount_   = 0;
      frameSkipCount_ = 0;
      frameSkipList_ = new int[]{1};
    }

    public int GetFpsSkipNum()
    {
      frameSkipCount_ = (frameSkipCount_ + 1) % frameSkipList_.Length;
      return frameSkipList_[frameSkipCount_];
    }

    // フレームスキップリストを更新
    public bool CheckFpsBoost()
    {
      if (nextTime_ < JSystem.CurrentTimeMillis())
      {
        nextTime_   = JSystem.CurrentTimeMillis() + 1000;
        skipFps_    = fpsCount_;
        fpsCount_   = 1;
        fpsAve_[fpsAveFocus_] = skipFps_;
        fpsAveFocus_ = (fpsAveFocus_ + 1) % fpsAve_.Length;
        aveFps_ = 1;
        int fpsAveCount = 0;
        for (int i = 0; i < fpsAve_.Length; i ++) {
          if (fpsAve_[i] <= 0) continue;
          fpsAveCount ++;
          aveFps_ += fpsAve_[i];
        }
        if (0 < fpsAveCount) {
          aveFps_ = (aveFps_ / fpsAveCount);
          frameSkip_ = aveFps_ < 15;
          if (aveFps_ <= 12) {
            frameSkipList_ = new int[]{2};
          }
          else {
            frameSkipCount_ = 0;
            if (aveFps_ < 20 - 2) {
              frameSkipList_ = new int[aveFps_];
              for (int i = 0; i < frameSkipList_.Length; i ++) {
                if (i < (20 - aveFps_) / 2) {
                  frameSkipList_[i] = 2;
                }
                else {
                  frameSkipList_[i] = 1;
                }
              }
              for (int i = 0; i < frameSkipList_.Length; i ++) {
                ArrayChange(frameSkipList_, i, AppData.Random(frameSkipList_.Length));
              }
            }
            else {
              frameSkipList_ = new int[]{1};
            }
          }
        }
        else {
          frameSkip_ = false;
        }
      }
      else {
        fpsCount_ ++;
      }
      return frameSkip_;
    }

    public static void ArrayChange(int[] list, int index1, int index2) {
      int tmp = list[index1];
      list[index1] = list[index2];
      list[index2] = tmp;
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }

    public void SetCursor(int x, int y)
    {
      int viewX = apdat_.gakkou_.GetViewX() + apdat_.gakkou_.GetViewWidth();
      int viewY = apdat_.gakkou_.GetViewY() + apdat_.gakkou_.GetViewHeight();
      apdat_.save_.ints[SaveDataManager.SAVE_INDEX_CURSOR_X] = (SecureInt)AppData.Clamp(x
          , apdat_.gakkou_.GetViewX()
          , viewX - 6);
      apdat_.save_.ints[SaveDataManager.SAVE_INDEX_CURSOR_Y] = (SecureInt)AppData.Clamp(y
          , apdat_.gakkou_.GetViewY()
          , viewY - 6);
      camX_ = AppData.Clamp((int)apdat_.save_.ints[SaveDataManager.SAVE_INDEX_CURSOR_X] - VIEW_W / 2
      , apdat_.gakkou_.GetViewX()
      , viewX - VIEW_W);
      camY_ = AppData.Clamp((int)apdat_.save_.ints[SaveDataManager.SAVE_INDEX_CURSOR_Y] - VIEW_H / 2
        , apdat_.gakkou_.GetViewY()
        , viewY - VIEW_H);
      camX_ = AppData.Clamp((int)apdat_.save_.ints[SaveDataManager.SAVE_INDEX_CURSOR_X] - GetGameWidth() / 2
      , apdat_.gakkou_.GetViewX()
      , viewX - GetGameWidth());
      camY_ = AppData.ClampMin((int)apdat_.save_.ints[SaveDataManager.SAVE_INDEX_CURSOR_Y] - GetGameHeight() / 2
        , apdat_.gakkou_.GetViewY());
      camY_ = AppData.ClampMax(camY_
        , viewY - GetGameHeight());
    }

    public void ResetCursor()
    {
      apdat_.save_.ints[SaveDataManager.SAVE_INDEX_CURSOR_X] = (SecureInt)(camX_ + (GetGameWidth() / 2));
      apdat_.save_.ints[SaveDataManager.SAVE_INDEX_CURSOR_Y] = (SecureInt)(camY_ + (GetGameHeight() / 2));
    }

    public int GetCameraLeft()
    {
      return apdat_.stageMap_.GetStageLeft();
    }

    public int GetCameraTop()
    {
      return VIEW_Y;
    }

    public void Control()
    {
      if (IsStageFinish()) return;
      // 駐屯コストの自動増加
      if (apdat_.stageMap_.cost_ != apdat_.GetCostMax())
      {
        int costBonus = 0;
        int heyaCount = 0;
        int costBonusFirst10 = 0;
        for (int floorIndex = 0; floorIndex < apdat_.gakkou_.floor_.Length; floorIndex ++) {
           GakkouFloor floor = apdat_.gakkou_.floor_[floorIndex];
           for (int heyaIndex = 0; heyaIndex < floor.heya_.Length; heyaIndex ++) {
             GakkouFloor.Heya heya = floor.heya_[heyaIndex];
             if (!heya.enable_) continue;
             costBonus += heya.data_.bonusDantaisenCost_ * heya.data_.level_;
             if (heyaCount < 10) costBonusFirst10 += heya.data_.bonusDantaisenCost_ * heya.data_.level_;
             heyaCount ++;
           }
        }
        // 10部屋を超えた分は半減
        if (heyaCount > 10) {
          costBonus = costBonusFirst10 + (costBonus - costBonusFirst10) / 2;
        }
        // 減算させる
        int costFrame = AppData.ClampMin(40 - costBonus, 1);
        apdat_.stageMap_.costFrame_ = (apdat_.stageMap_.costFrame_ + 1) % costFrame;
        if (apdat_.stageMap_.costFrame_ == 0)
        {
          apdat_.stageMap_.cost_ = AppData.ClampMax(apdat_.stageMap_.cost_ + 1, apdat_.GetCostMax());
        }
      }
      // 敵出現ウェイト
      if (apdat_.stageMap_.enemyAppearWait_ > 0)
      {
        apdat_.stageMap_.enemyAppearWait_ = apdat_.stageMap_.enemyAppearWait_ - 1;
      }
      // 戦闘エフェクトフレーム
      apdat_.stageMap_.battleEffectFrame_ = (apdat_.stageMap_.battleEffectFrame_ + 1) % int.MaxValue;
      for (int i = 0; i < apdat_.battleHumans_.Size(); i++)
      {
        Human human = apdat_.battleHumans_.ElementAt(i);
        if (human.state_ == Human.STATE_WALK)
        {
          float speed = (float)human.GetMoveSpeed() / 3;
          int frameC = 1;
          if (speed >= 4)
          {
            frameC = 2;
          }
          human.frame_ = (human.frame_ + frameC) % int.MaxValue;
          if (human.type_ == Human.TYPE_ENEMY)
          {
            speed = -speed;
          }
          human.x_ = human.x_ + speed;
          // 当たり判定
          for (int j = 0; j < apdat_.battleHumans_.Size(); j ++)
          {
            Human human2 = apdat_.battleHumans_.ElementAt(j);
            // 違う兵隊は60、同じ兵隊は4
            if (human.type_ != human2.type_ ) 
            {
              if (human2.state_ != Human.STATE_WALK 
                && human2.state_ != Human.STATE_WAIT) 
              {
                continue;
              }
              int v = 60;
              if (!KairoMath.CheckHitRect(human.x_ - v / 2, human.y_ - v / 2, v, v, human2.x_ - v / 2, human2.y_ - v / 2, v, v))
              {
                continue;
              }
            }
            // 同じ軍
            else
            {
              if (human2.state_ != Human.STATE_WAIT) {
                continue;
              }
              int v = 4;
              if (!KairoMath.CheckHitRect(human.x_ - v / 2, human.y_ - v / 2, v, v, human2.x_ - v / 2, human2.y_ - v / 2, v, v)) {
                continue;
              }
            }
            ChangeStateHuman(human, Human.STATE_WAIT);
            if (human.type_ == Human.TYPE_RESIDENT)
            {
              apdat_.stageMap_.queueResident_.AddElement(human);
            }
            if (human.type_ == Human.TYPE_ENEMY)
            {
              apdat_.stageMap_.queueEnemy_.AddElement(human);
            }
            // 同じ軍は先頭に揃える
            if (human.type_ == human2.type_) {
              if (human.type_ == Human.TYPE_RESIDENT) {
                Human residentFirst = apdat_.stageMap_.queueResident_.FirstElement();
                human.x_ = residentFirst.x_;
              }
              if (human.type_ == Human.TYPE_ENEMY) {
                Human enemyFirst = apdat_.stageMap_.queueEnemy_.FirstElement();
                human.x_ = enemyFirst.x_;
              }
            }
            break;
          }
        }
        // 倒れるまで待機
        else if (human.state_ == Human.STATE_WAIT)
        {
          human.frame_ = (human.frame_ + 1) % int.MaxValue;
        }
        // 敵の登場だけここで処理
        else if (human.state_ == Human.STATE_SLEEP)
        {
          if (human.type_ == Human.TYPE_ENEMY && apdat_.stageMap_.enemyAppearWait_ == 0)
          {
            // 出現敵数
            int enableDefeatEnemyCount = apdat_.stageMap_.GetAvailableEnemyCount();
            int enableDefeatEnemyRate = enableDefeatEnemyCount * 100 / apdat_.stageMap_.GetEnemies().Size();
            int wait = 100;
            if (enableDefeatEnemyRate < 50)
            {
              wait = 80;
            }
            else if (enableDefeatEnemyRate < 25)
            {
              wait = 60;
            }
            Human fisrt = null;
            if (apdat_.stageMap_.queueResident_.Size() > 0)
            {
              fisrt = apdat_.stageMap_.queueResident_.FirstElement();
            }
            if (fisrt != null)
            {
              if (fisrt.x_ >= 120)
              {
                wait = 80;
              }
              if (fisrt.x_ >= 170)
              {
                wait = 60;
              }
            }
            apdat_.stageMap_.enemyAppearWait_ = wait + AppData.Random4battle2(20);
            ChangeStateHuman(human, Human.STATE_WALK);
          }
        }
        // 撤退
        else if (human.state_ == Human.STATE_HIT)
        {
          human.frame_ = 1;
          int plus = 3 + (i + human.GetCharacter().id_) % 3 * 3;
          // 敵の撤退
          if (human.type_ == Human.TYPE_ENEMY)
          {
            human.x_ = human.x_ + Graph.Easing(4, 2, 16, human.frame_, 0);
            human.z_ = human.z_ + Graph.Easing(plus, 2, 16, human.frame_, 0);
          }
          // 味方の撤退
          else
          {
            human.x_ = human.x_ - Graph.Easing(4, 2, 20, human.frame_, 0);
            human.z_ = human.z_ + Graph.Easing(plus, 1, 16, human.frame_, 0);
          }
          if (human.x_ <= -30 || human.x_ >= 270)
          {
            ChangeStateHuman(human, Human.STATE_BREAK);
          }
        }
      }
      // キューのリセット
      if (apdat_.stageMap_.queueResident_.Size() > 0 && apdat_.stageMap_.queueEnemy_.Size() == 0)
      {
        Human residentFirst = apdat_.stageMap_.queueResident_.FirstElement();
        float speed = (float)residentFirst.GetMoveSpeed() / 3;
        for (int i = 0; i < apdat_.stageMap_.queueResident_.Size(); i++)
        {
          Human humanMember = apdat_.stageMap_.queueResident_.ElementAt(i);
          if (humanMember.GetHp() <= 0) continue;
          humanMember.x_ = humanMember.x_ + speed;
        }
      }
      if (apdat_.stageMap_.queueEnemy_.Size() > 0 && apdat_.stageMap_.queueResident_.Size() == 0)
      {
        Human enemyFirst = apdat_.stageMap_.queueEnemy_.FirstElement();
        float speed = (float)enemyFirst.GetMoveSpeed() / 3;
        for (int i = 0; i < apdat_.stageMap_.queueEnemy_.Size(); i++)
        {
          Human humanMember = apdat_.stageMap_.queueEnemy_.ElementAt(i);
          if (humanMember.GetHp() <= 0) continue;
          humanMember.x_ = humanMember.x_ - speed;
        }
      }
      // インターバルのリセット
      if (apdat_.stageMap_.queueEnemy_.Size() == 0
        && apdat_.stageMap_.queueResident_.Size() == 0)
      {
        apdat_.stageMap_.residentInterval_ = 0;
        apdat_.stageMap_.enemyInterval_ = 0;
      }
      // 当たり判定
      if (IsLose() == false && !IsStageFinish() && apdat_.stageMap_.battleEffectFrame_ % 16 == 15)
      {
        // 弾き飛ばされる
        if (apdat_.stageMap_.queueResident_.Size() > apdat_.stageMap_.queueEnemy_.Size())
        {
          float knockback = 0.5f;
          for (int i = 0; i < apdat_.stageMap_.queueResident_.Size(); i ++) {
            Human human = apdat_.stageMap_.queueResident_.ElementAt(i);
            if (human.GetHp() <= 0) continue;
            human.x_ += knockback;
          }
          for (int i = 0; i < apdat_.stageMap_.queueEnemy_.Size(); i ++) {
            Human human = apdat_.stageMap_.queueEnemy_.ElementAt(i);
            if (human.GetHp() <= 0) continue;
            human.x_ += knockback;
          }
        }
        else if (apdat_.stageMap_.queueEnemy_.Size() > apdat_.stageMap_.queueResident_.Size())
        {
          float knockback = 0.5f;
          for (int i = 0; i < apdat_.stageMap_.queueResident_.Size(); i ++) {
            Human human = apdat_.stageMap_.queueResident_.ElementAt(i);
            if (human.GetHp() <= 0) continue;
            human.x_ -= knockback;
          }
          for (int i = 0; i < apdat_.stageMap_.queueEnemy_.Size(); i ++) {
            Human human = apdat_.stageMap_.queueEnemy_.ElementAt(i);
            if (human.GetHp() <= 0) continue;
            human.x_ -= knockback;
          }
        }
        // 先頭キャラクタが該当する
        if (apdat_.stageMap_.queueResident_.Size() > 0 && apdat_.stageMap_.queueEnemy_.Size() > 0)
        {
          Human residentFirst = apdat_.stageMap_.queueResident_.FirstElement();
          Human enemyFirst = apdat_.stageMap_.queueEnemy_.FirstElement();
          // インターバルが短いほうから攻める
          if (apdat_.stageMap_.residentInterval_ <= apdat_.stageMap_.enemyInterval_)
          {
            apdat_.stageMap_.residentInterval_ += apdat_.stageMap_.GetAttackInterval(residentFirst);
          }
          else
          {
            apdat_.stageMap_.enemyInterval_ += apdat_.stageMap_.GetAttackInterval(enemyFirst);
          }
          Human h1;
          Human h2;
          if (apdat_.stageMap_.residentInterval_ <= apdat_.stageMap_.enemyInterval_)
          {
            h1 = residentFirst;
            h2 = enemyFirst;
          }
          else
          {
            h1 = enemyFirst;
            h2 = residentFirst;
          }
          int damage = apdat_.stageMap_.CalcDamage(h1, h2, h1.GetPower(), h2.GetPower(), h1.GetElement(), h2.GetElement(), false, false);
          h2.SubHp(damage);
          int motion = 14;
          int affinity = apdat_.GetElementAffinity(h1.GetElement(), h2.GetElement());
          if (affinity == 0) {
            motion = 35;
          }
          else if (affinity == 1) {
            motion = 31;
          }
          apdat_.AddEffectDamage2(apdat_.effect_, (int)h2.x_, (int)h2.y_ - 60 + 28, damage, motion + h1.GetElement(), h2.type_ == Human.TYPE_ENEMY ? 1 : 2);
          if (h2.GetHp() <= 0)
          {
            if (residentFirst.GetHp() <= 0)
            {
              ChangeStateHuman(residentFirst, Human.STATE_HIT);
              apdat_.stageMap_.queueResident_.RemoveElement(residentFirst);
              apdat_.PlaySe(16);
            }
            if (enemyFirst.GetHp() <= 0)
            {
              ChangeStateHuman(enemyFirst, Human.STATE_HIT);
              apdat_.stageMap_.queueEnemy_.RemoveElement(enemyFirst);
              apdat_.PlaySe(16);
            }
          }
          else
          {
            apdat_.PlaySe(8);
          }
        }
      }
    }

    public void ChangeStateHuman(Human human, int state)
    {
      human.state_ = state;
      human.frame_ = 0;
    }

    public int GetHumanAttackFrame(Human human)
    {
      int t_seb = GetHumanAttackSeb(human);
      Seb t_pack = apdat_.resBody_.seb[t_seb];
      int _no = -1;
      for (int i = 0; i < t_pack.GetMaxFrame(); i ++) {
        int[] _tmp = t_pack.GetSprite(i, 5);
        if (_tmp[1] != -1) {
          _no = i;
          break;
        }
      }
      return _no;
    }

    public int GetHumanAttackSeb(Human human)
    {
      int _atki = human.GetCharacter().GetAttackMotionArray(false)[0][1];
      return apdat_.attackMotionData_[_atki].seb_;
    }

    public bool IsLose()
    {
      // 制限時間の判定
      if (apdat_.stageMap_.mapData_.second_ != -1 && nokoriSecondFrame_ <= 0)
      {
        return true;
      }
      // 敵が味方の防衛線を越えたか
      for (int i = 0; i < apdat_.battleHumans_.Size(); i ++) {
        Human human0 = apdat_.battleHumans_.ElementAt(i);
        if (human0.type_ == Human.TYPE_RESIDENT) continue;
        if (human0.GetHp() <= 0) continue;
        if (human0.x_ - RESIDENT_LINE_X - WALK_START_OFFSET_X < RESIDENT_LINE_X) {
          return true;
        }
      }
      // 味方が全滅
      for (int i = 0; i < apdat_.battleHumans_.Size(); i ++) {
        Human human0 = apdat_.battleHumans_.ElementAt(i);
        if (human0.type_ == Human.TYPE_ENEMY) continue;
        if (human0.GetHp() > 0) return false;
        if (human0.state_ != Human.STATE_BREAK) return false;
      }
      return true;
    }

    public bool IsStageFinish()
    {
      // 味方が敵の防衛線を越えたか
      for (int i = 0; i < apdat_.battleHumans_.Size(); i ++) {
        Human human0 = apdat_.battleHumans_.ElementAt(i);
        if (human0.type_ == Human.TYPE_ENEMY) continue;
        if (human0.GetHp() <= 0) continue;
        if (human0.x_ + RESIDENT_LINE_X + WALK_START_OFFSET_X > ENEMY_LINE_X) {
          return true;
        }
      }
      // 敵が全滅
      for (int i = 0; i < apdat_.battleHumans_.Size(); i ++) {
        Human human0 = apdat_.battleHumans_.ElementAt(i);
        if (human0.type_ == Human.TYPE_RESIDENT) continue;
        if (human0.GetHp() > 0) return false;
        if (human0.state_ != Human.STATE_BREAK) return false;
      }
      return true;
    }

    public Human GetNextHuman(int cost, int level, int element)
    {
      Human _resident = null;

      for (int i = 0; i < apdat_.battleHumans_.Size(); i ++) {
        Human dest0 = apdat_.battleHumans_.ElementAt(i);
        if (dest0.GetElement() != element) continue;
        if (dest0.type_ == Human.TYPE_ENEMY) continue;
        if (dest0.GetHp() <= 0) continue;
        if (dest0.state_ != Human.STATE_SLEEP) continue;
        if (_resident == null) {
          _resident = dest0;
        } else if (cost == 0) {
          if (dest0.GetCharacter().GetStarHyouzi() < _resident.GetCharacter().GetStarHyouzi()) {
            _resident = dest0;
          } else if (dest0.GetCharacter().GetStarHyouzi() == _resident.GetCharacter().GetStarHyouzi()) {
            if (level == 0 && dest0.GetLevel() <= _resident.GetLevel()) {
              _resident = dest0;
            }
            if (level == 1 && dest0.GetLevel() >= _resident.GetLevel()) {
              _resident = dest0;
            }
          }
        } else {
          if (dest0.GetCharacter().GetStarHyouzi() > _resident.GetCharacter().GetStarHyouzi()) {
            _resident = dest0;
          } else if (dest0.GetCharacter().GetStarHyouzi() == _resident.GetCharacter().GetStarHyouzi()) {
            if (level == 0 && dest0.GetLevel() <= _resident.GetLevel()) {
              _resident = dest0;
            }
            if (level == 1 && dest0.GetLevel() >= _resident.GetLevel()) {
              _resident = dest0;
            }
          }
        }
      }
      return _resident;
     }
   }
 }
