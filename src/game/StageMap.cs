/*
 * Holds the battle state of one map run: a 24-by-4 skewed cell grid laid over a strip of 240-pixel
 * stages, the enemies of each stage, reward counters, a pooled resident HP and MP, a frame-delayed
 * command queue and the per-frame attack order. SetMap builds the grid and spawns enemies, Setup
 * then clamps positions and fills the pools, and Update runs each frame to age animations, rebuild
 * cell occupancy, reorder attackers and drain the command queue. Pixel and cell coordinates
 * convert through GetCellLocation and GetCellCenter, both relative to the current view rectangle,
 * which UpdateViewRange and the stage transitions move. Serialize and Deserialize mirror each
 * other field for field and name humans by their index in the AppData human list, and
 * DeserializeFinal must follow Deserialize. Both route searches share one node buffer and one ring
 * queue, so a returned route map is only valid until the next search.
 */
using java.io;
using java.util;
using kairo.unity.graph;
using kairo.unity.math;
using kairo.unity.ui;
using kairo.unity.util;
using main;
using data;
using surface;

namespace game
{
    /// <summary>
    /// All instance state is public and read directly by other classes; apdat_ is static, so every
    /// instance shares it and each constructor call reassigns it.
    /// </summary>
    public class StageMap
    {
        /// <summary>
        /// Five fixed x, y pixel pairs, checked against candidate cells during enemy placement in
        /// SetMap.
        /// </summary>
        public static readonly int[][] CHARA_POS = new int[][] {
        new int[] { 90, 15 },
        new int[] { 65, 45 },
        new int[] { 45, 5 },
        new int[] { 10, 25 },
        new int[] { 35, 35 }};

        /// <summary>
        /// Combo gauge cap per combo level, indexed by the level read from save slot 57 after
        /// capping at COMBO_LEVEL_MAX; six entries, so level 5 is a valid index.
        /// </summary>
        public static readonly int[] COMBO_MAX = new int[] {
        200, 240, 280, 320, 360, 360 };

        /// <summary>
        /// Pixel offsets for hit animations; UseItem increments the static _damagePosIndex before
        /// each hit loop and wraps at four, so from a fresh start the first loop uses the second
        /// entry and the cycle then repeats.
        /// </summary>
        public static readonly int[][] DAMAGE_POS = new int[][] {
            new int[] { 0, 0 },
            new int[] { -4, 4 },
            new int[] { 4, -3 },
            new int[] { -4, -2 },
        };

        /// <summary>
        /// Cell width in pixels; together with SIZE_H and STEP_X it defines the skewed grid, where
        /// each row down shifts its cells STEP_X pixels to the right.
        /// </summary>
        public const int SIZE_W = 30;

        /// <summary>
        /// Cell height in pixels; GetYi divides the offset below CHARA_WALK_TOP by this.
        /// </summary>
        public const int SIZE_H = 12;

        /// <summary>
        /// Horizontal shear per row: cell (xi, yi) sits yi * 15 pixels further right than row 0,
        /// and CheckLot also uses this value as a margin inside both view edges.
        /// </summary>
        public const int STEP_X = 15;

        public const int STEP_Y = 12;

        /// <summary>
        /// Pixel y of the top edge of row 0, so the four row centers are at y 129, 141, 153 and
        /// 165.
        /// </summary>
        public const int CHARA_WALK_TOP = 123;

        /// <summary>
        /// Equals four rows of SIZE_H, matching the row count GetHeightNum returns.
        /// </summary>
        public const int CHARA_WALK_HEIGHT = 48;

        /// <summary>
        /// Frames the HP bar change animation runs; written to residentHpFrame_ or enemyHpFrame_
        /// whenever pooled HP changes through the Add and Sub methods or an HP item.
        /// </summary>
        public const int EFFECT_HP_FRAME_MAX = 25;

        /// <summary>
        /// Indexes into a params_ entry, an int array {type, frames left, value}; UpdateParams and
        /// ExistParams read the same positions as literals 0, 1 and 2.
        /// </summary>
        public const int PARAM_TYPE = 0;

        public const int PARAM_FRAME = 1;

        public const int PARAM_VALUE = 2;

        public const int PARAM_ELEMENT = 3;

        /// <summary>
        /// Type value of a delayed resident HP recovery entry in params_; UpdateParams applies only
        /// this type.
        /// </summary>
        public const int PARAM_TYPE_RECOVERY = 0;

        /// <summary>
        /// Delay in frames of a recovery entry; AddParamsRecovery writes the same 10 as a literal,
        /// so the two must be changed together.
        /// </summary>
        public const int RECOVERY_FRAME = 10;

        public const int ELEMENT_FRAME = 10;

        public const int CMB_UP_FRAME = 20;

        /// <summary>
        /// Occupancy bits stored per cell in onHumans_; UpdateOnHumans sets bit 1 &lt;&lt;
        /// human.type_ for each occupant, and the route search tests those bits against an excluded
        /// human type.
        /// </summary>
        public const int ONHUMAN_RESIDENT = 1;

        public const int ONHUMAN_ENEMY = 2;

        /// <summary>
        /// Set on a cell whose occupant's state_ is not 0; _getRouteMap treats such cells as
        /// impassable unless they are the start or goal or light_check is on.
        /// </summary>
        public const int ONHUMAN_DONT_NORMAL = 4;

        /// <summary>
        /// Width of one stage in pixels; stage k spans x from k * 240 to k * 240 + 240, which is
        /// why several methods use the literal 240 instead of this constant.
        /// </summary>
        public const int MAP_SCREEN_WIDTH = 240;

        public const int MAP_SCREEN_HEIGHT = 186;

        /// <summary>
        /// Command ids stored in element 0 of each script_ entry; _script dispatches on them and
        /// ignores any other id.
        /// </summary>
        public const int SCR_DAMAGE = 0;

        public const int SCR_USE_ITEM = 1;

        /// <summary>
        /// Highest combo level; UseItem caps the level read from save slot 57 at this before
        /// indexing COMBO_MAX.
        /// </summary>
        public const int COMBO_LEVEL_MAX = 5;

        /// <summary>
        /// Offsets into each int[8] route node in routeMap_: accumulated cost, cost plus heuristic
        /// (the queue priority), cell x, cell y, predecessor x and y (-1 when none), a settled flag
        /// and an in-queue flag. NODE_END equals the node length.
        /// </summary>
        public const int NODE_COST = 0;

        public const int NODE_HCOST = 1;

        public const int NODE_X = 2;

        public const int NODE_Y = 3;

        public const int NODE_FROM_X = 4;

        public const int NODE_FROM_Y = 5;

        public const int NODE_FIX = 6;

        public const int NODE_QUEUE = 7;

        public const int NODE_END = 8;

        /// <summary>
        /// Values for c3Type_; GetRouteMap sets C3TYPE_FORCE for its retry and resets the field to
        /// C3TYPE_DEFAULT on every exit.
        /// </summary>
        public const int C3TYPE_DEFAULT = 0;

        public const int C3TYPE_FORCE = 1;

        public const int C3TYPE_TERRITORY = 2;

        public const int C3TYPE_SKY = 3;

        /// <summary>
        /// Cost of one move between neighboring cells; the A* heuristic multiplies Manhattan
        /// distance by the same 10, so costs and estimates share one scale.
        /// </summary>
        public const int ONE_STEP_COST = 10;

        /// <summary>
        /// Cell column 0 starts 240 pixels left of the stage left edge; GetCellCenter adds
        /// VIEW_LEFT and GetXi adds VIEW_OFSX, so the two conversions stay inverse only while these
        /// two values are negatives of each other.
        /// </summary>
        public const int VIEW_LEFT = -240;

        public const int VIEW_OFSX = 240;

        /// <summary>
        /// Static, so shared by all instances; the constructor sets it and Serialize sets it again
        /// if it is still null.
        /// </summary>
        private static AppData apdat_;

        public bool update_ = true;

        /// <summary>
        /// View rectangle in pixels. GetStageLeft, GetStageRight, CheckLot, CheckViewRange and
        /// every cell conversion read it, so changing it moves the whole grid in pixel space.
        /// </summary>
        public int viewX_;

        public int viewY_;

        public int viewW_;

        public int viewH_;

        /// <summary>
        /// True only while Deserialize runs; reset in a finally block even when reading throws.
        /// </summary>
        public bool loading_;

        /// <summary>
        /// True only while Setup runs.
        /// </summary>
        public bool setup_;

        public MapData mapData_;

        public int stageIndex_;

        /// <summary>
        /// Enemies grouped by stage index; a TYPE_DANTAISEN map puts every enemy into group 0.
        /// Serialization stores each as its index in apdat_.humans_.
        /// </summary>
        public Vector<Vector<Human>> stageEnemies_;

        public Vector<Reward> rewards_;

        public long rewardMoney_;

        /// <summary>
        /// Value the displayed money eases from; rewardAnimFrame_ counts the 20 easing frames down
        /// to 0, and Update resyncs this value once the count is 0.
        /// </summary>
        public long rewardAnimMoney_;

        public int rewardAnimFrame_;

        public long rewardResearchPoint_;

        public long rewardAnimResearchPoint_;

        public int rewardAnimFrameResearchPoint_;

        public int enemyOldHp_;

        public int enemyHpFrame_;

        /// <summary>
        /// HP pool shared by all residents, clamped between 0 and the sum of their max HP;
        /// residentOldHp_ and residentHpFrame_ hold the start point and remaining frames of the bar
        /// animation.
        /// </summary>
        public int residentHP_;

        public int residentOldHp_;

        public int residentHpFrame_;

        public int residentMP_;

        /// <summary>
        /// Delayed effects as int arrays {type, frames left, value}; UpdateParams counts them down
        /// and applies them.
        /// </summary>
        public Vector<int[]> params_;

        /// <summary>
        /// Damage popup rows as {human id, summed damage, element, age in frames}; at most four are
        /// drawn, and only the first row ages each frame.
        /// </summary>
        public Vector<int[]> damageHistoryResident_;

        public Vector<int[]> damageHistoryEnemy_;

        /// <summary>
        /// Per-cell values sized height by width and indexed [yi][xi]; SetMap and Setup recreate it
        /// and zero every cell.
        /// </summary>
        public int[][] mapchips_;

        /// <summary>
        /// Per-cell occupancy bitmasks indexed [yi][xi], cleared and rebuilt every frame by
        /// UpdateOnHumans.
        /// </summary>
        public int[][] onHumans_;

        /// <summary>
        /// GetRouteMap resets both to -1 when it returns, so a value set before a search lasts only
        /// for that search.
        /// </summary>
        public int c3xi_ = -1;

        public int c3yi_ = -1;

        /// <summary>
        /// Lot bounds in cells; Setup sets them to cover the whole grid.
        /// </summary>
        public int lotLeft_;

        public int lotTop_;

        public int lotRight_;

        public int lotBottom_;

        /// <summary>
        /// Projectiles in flight; UpdateBallet removes each once its state_ reaches 2, and any
        /// entry makes CheckAttackOtherHuman return true.
        /// </summary>
        public Vector<Ballet> ballets_;

        public int stopUpdateHumanFrame_;

        /// <summary>
        /// Insert position for AddCommand: -1 appends to the end, any other value inserts there and
        /// advances it. Script sets it to 1 while the head command runs, so commands queued by that
        /// command run right after it, in the order they were queued.
        /// </summary>
        private int insertScriptIndex_;

        /// <summary>
        /// Frame-delayed commands, processed from the head by Script; AddCommandDamage and
        /// AddCommandUseItem define the two array layouts.
        /// </summary>
        public Vector<int[]> script_;

        public int comboNum_;

        public int comboFrame_;

        public int comboDamage_;

        /// <summary>
        /// While set, CalcDamage adds 100 to a resident attacker's ratio and doubles a resident
        /// defender's defense, GetAttackInterval halves resident waits, kouka 20 and 23 effects are
        /// guarded, and Dispose empties the combo gauge.
        /// </summary>
        public bool comboFever_;

        public Vector<MapStageData> stageList_;

        public int stageFrame_;

        /// <summary>
        /// Setup sets cost_ to apdat_.GetCostMax() and costFrame_ to 0 outside deserialization.
        /// </summary>
        public int cost_;

        public int costFrame_;

        public int residentInterval_;

        public int enemyInterval_;

        public Vector<Human> queueResident_;

        public Vector<Human> queueEnemy_;

        /// <summary>
        /// Four vectors created in Init; Deserialize replaces the array with as many vectors as
        /// were written.
        /// </summary>
        public Vector<Human>[] elementHumans_;

        public int enemyAppearWait_;

        public int battleEffectFrame_;

        public bool bonusReward_;

        /// <summary>
        /// Attack order rebuilt every frame by UpdateHumanAttackInfo; CheckAttackOtherHuman
        /// compares a human against its first element.
        /// </summary>
        public Vector<Human> _chk_attack_humans = new Vector<Human>();

        /// <summary>
        /// Static cursor into DAMAGE_POS, shared by all instances and never reset.
        /// </summary>
        private static int _damagePosIndex = 0;

        public int c3Type_;

        public bool c3PriorityIndoor_;

        /// <summary>
        /// Reused result buffer: each GetAvailableEnemyList call clears and refills it, so a
        /// returned vector changes on the next call.
        /// </summary>
        private Vector<Human> _available_enemy_list = new Vector<Human>();

        /// <summary>
        /// Route node buffer [height][width][8], allocated on the first search and reused by
        /// _getRouteMap and GetRouteMapDFS; its size is fixed at that first allocation.
        /// </summary>
        private int[][][] routeMap_;

        /// <summary>
        /// Ring buffer for the search frontier; its 256 slots exceed the 96 grid cells, and the
        /// in-queue and settled flags keep a node from occupying more than one slot at once.
        /// </summary>
        private int[][] routeQueue_ = new int[256][];

        private int routeQueueIndex_;

        private int routeQueueSize_;

        private int[] getCellCenter_tmp = new int[2];

        /// <summary>
        /// Stores the AppData singleton and creates empty collections; SetMap and then Setup must
        /// run before the grid, stage list or enemies can be used.
        /// </summary>
        public StageMap()
        {
            apdat_ = AppData.GetInstance();
            Init();
        }

        /// <summary>
        /// Writes state in a fixed order that Deserialize reads back in exactly the same order; a
        /// field added here needs the matching read at the same position there. Humans are written
        /// as their index in apdat_.humans_, so a human absent from that list is written as -1 and
        /// dropped on load.
        /// </summary>
        public void Serialize(OutputStream os)
        {
            if (apdat_ == null)
            {
                apdat_ = AppData.GetInstance();
            }

            // Only the map id is stored; Deserialize looks the MapData up again in apdat_.mapData_
            // by that id.
            StreamUtil.WriteInt(os, mapData_.id_);
            StreamUtil.WriteInt(os, stageIndex_);

            StreamUtil.WriteInt(os, stageEnemies_.Size());
            for (int i = 0; i < stageEnemies_.Size(); i++)
            {
                Vector<Human> humans = stageEnemies_.ElementAt(i);
                StreamUtil.WriteInt(os, humans.Size());
                for (int j = 0; j < humans.Size(); j++)
                {
                    Human human = humans.ElementAt(j);
                    StreamUtil.WriteInt(os, apdat_.humans_.IndexOf(human));
                }
            }
            StreamUtil.WriteInt(os, rewards_.Size());
            for (int i = 0; i < rewards_.Size(); i++)
            {
                Reward reward = rewards_.ElementAt(i);
                reward.Serialize(os);
            }
            StreamUtil.WriteLong(os, rewardMoney_);
            StreamUtil.WriteLong(os, rewardAnimMoney_);
            StreamUtil.WriteInt(os, rewardAnimFrame_);
            StreamUtil.WriteLong(os, rewardResearchPoint_);
            StreamUtil.WriteLong(os, rewardAnimResearchPoint_);
            StreamUtil.WriteInt(os, rewardAnimFrameResearchPoint_);

            StreamUtil.WriteInt(os, enemyOldHp_);
            StreamUtil.WriteInt(os, enemyHpFrame_);
            StreamUtil.WriteInt(os, residentHP_);
            StreamUtil.WriteInt(os, residentOldHp_);
            StreamUtil.WriteInt(os, residentHpFrame_);
            StreamUtil.WriteInt(os, residentMP_);

            // The counts and array lengths of params_ and script_ are cast to byte, so only their
            // low 8 bits are written; these lists and their arrays must stay short to round-trip.
            StreamUtil.WriteByte(os, (byte)params_.Size());
            for (int i = 0; i < params_.Size(); i++)
            {
                int[] param = params_.ElementAt(i);
                StreamUtil.WriteByte(os, (byte)param.Length);
                for (int j = 0; j < param.Length; j++)
                {
                    StreamUtil.WriteInt(os, param[j]);
                }
            }

            // Each ballet and each reward writes its own state through its Serialize method, and
            // Deserialize reads them back through fresh instances in the same order.
            StreamUtil.WriteInt(os, ballets_.Size());
            for (int i = 0; i < ballets_.Size(); i++)
            {
                Ballet ballet = ballets_.ElementAt(i);
                ballet.Serialize(os);
            }

            StreamUtil.WriteByte(os, (byte)script_.Size());
            for (int i = 0; i < script_.Size(); i++)
            {
                int[] script = script_.ElementAt(i);
                StreamUtil.WriteByte(os, (byte)script.Length);
                for (int j = 0; j < script.Length; j++)
                {
                    StreamUtil.WriteInt(os, script[j]);
                }
            }

            StreamUtil.WriteInt(os, comboNum_);
            StreamUtil.WriteInt(os, comboFrame_);
            StreamUtil.WriteInt(os, comboDamage_);
            StreamUtil.WriteBoolean(os, comboFever_);
            StreamUtil.WriteInt(os, cost_);
            StreamUtil.WriteInt(os, costFrame_);
            StreamUtil.WriteInt(os, residentInterval_);
            StreamUtil.WriteInt(os, enemyInterval_);

            // The element vectors are written with a count first, so Deserialize rebuilds the
            // array at whatever length was saved.
            StreamUtil.WriteInt(os, elementHumans_.Length);
            for (int i = 0; i < elementHumans_.Length; i++)
            {
                Vector<Human> humans = elementHumans_[i];
                StreamUtil.WriteInt(os, humans.Size());
                for (int j = 0; j < humans.Size(); j++)
                {
                    Human human = humans.ElementAt(j);
                    StreamUtil.WriteInt(os, apdat_.humans_.IndexOf(human));
                }
            }
            StreamUtil.WriteInt(os, queueResident_.Size());
            for (int j = 0; j < queueResident_.Size(); j++)
            {
                Human human = queueResident_.ElementAt(j);
                StreamUtil.WriteInt(os, apdat_.humans_.IndexOf(human));
            }
            StreamUtil.WriteInt(os, queueEnemy_.Size());
            for (int j = 0; j < queueEnemy_.Size(); j++)
            {
                Human human = queueEnemy_.ElementAt(j);
                StreamUtil.WriteInt(os, apdat_.humans_.IndexOf(human));
            }
            StreamUtil.WriteInt(os, enemyAppearWait_);
            StreamUtil.WriteInt(os, battleEffectFrame_);
            StreamUtil.WriteBoolean(os, bonusReward_);

            //Stage
            if (mapData_.type_ == MapData.TYPE_NORMAL)
            {
                // Frame state comes from frmStage_ for normal maps and from frmDantaisen_
                // otherwise; the second branch writes fewer fields and nothing when frmDantaisen_
                // is null, so loading must see the same map type and the same null state.
                StreamUtil.WriteInt(os, apdat_.frmStage_.state_);
                StreamUtil.WriteInt(os, apdat_.frmStage_.frame_);
                StreamUtil.WriteInt(os, apdat_.frmStage_.camX_);
                StreamUtil.WriteInt(os, apdat_.frmStage_.camY_);
                StreamUtil.WriteBoolean(os, apdat_.frmStage_.confirmLose_);
                StreamUtil.WriteBoolean(os, apdat_.frmStage_.clearMap_);
                StreamUtil.WriteInt(os, apdat_.frmStage_.finishStageWait_);
                StreamUtil.WriteInt(os, apdat_.frmStage_.nextStageWait_);
                StreamUtil.WriteInt(os, apdat_.frmStage_.bossWait_);
                // IndexOf gives -1 when there is no target enemy, and Deserialize then leaves
                // targetEnemy_ unchanged rather than clearing it.
                StreamUtil.WriteInt(os, apdat_.humans_.IndexOf(apdat_.frmStage_.targetEnemy_));
                StreamUtil.WriteInt(os, apdat_.frmStage_.selectEnemy_);
                StreamUtil.WriteInt(os, apdat_.frmStage_.syouhiItems_.Length);
                for (int i = 0; i < apdat_.frmStage_.syouhiItems_.Length; i++)
                {
                    StreamUtil.WriteBoolean(os, apdat_.frmStage_.syouhiItems_[i]);
                }
                StreamUtil.WriteInt(os, apdat_.frmStage_.syouhiItemsFrame_.Length);
                for (int i = 0; i < apdat_.frmStage_.syouhiItemsFrame_.Length; i++)
                {
                    StreamUtil.WriteInt(os, apdat_.frmStage_.syouhiItemsFrame_[i]);
                }
                StreamUtil.WriteInt(os, apdat_.frmStage_.frameSecond_);
                StreamUtil.WriteInt(os, apdat_.frmStage_.nokoriSecondFrame_);
            }
            else if (apdat_.frmDantaisen_ != null)
            {
                StreamUtil.WriteInt(os, apdat_.frmDantaisen_.state_);
                StreamUtil.WriteInt(os, apdat_.frmDantaisen_.frame_);
                StreamUtil.WriteInt(os, apdat_.frmDantaisen_.camX_);
                StreamUtil.WriteInt(os, apdat_.frmDantaisen_.camY_);
                StreamUtil.WriteBoolean(os, apdat_.frmDantaisen_.confirmLose_);
                StreamUtil.WriteBoolean(os, apdat_.frmDantaisen_.clearMap_);
                StreamUtil.WriteInt(os, apdat_.frmDantaisen_.finishStageWait_);
                StreamUtil.WriteInt(os, apdat_.frmDantaisen_.frameSecond_);
                StreamUtil.WriteInt(os, apdat_.frmDantaisen_.nokoriSecondFrame_);
            }
        }

        /// <summary>
        /// Reads the layout Serialize writes. apdat_.humans_ must already hold the saved humans in
        /// their saved order, since each human is resolved by index, and -1 entries are skipped.
        /// DeserializeFinal must be called afterwards to recreate the grids and clamp enemy
        /// positions.
        /// </summary>
        public void Deserialize(InputStream stream)
        {
            try
            {
                loading_ = true;

                int mapDataId = StreamUtil.ReadInt(stream);
                mapData_ = apdat_.mapData_[mapDataId];
                // SetMap with deserialize true rebuilds the grid and stage list without spawning
                // enemies; it resets stageIndex_ to 0, so the saved stage index is read after it.
                SetMap(mapData_, true);
                stageIndex_ = StreamUtil.ReadInt(stream);

                int count = StreamUtil.ReadInt(stream);
                stageEnemies_ = new Vector<Vector<Human>>();
                for (int i = 0; i < count; i++)
                {
                    Vector<Human> humans = new Vector<Human>();
                    stageEnemies_.AddElement(humans);
                    int humanCount = StreamUtil.ReadInt(stream);
                    for (int j = 0; j < humanCount; j++)
                    {
                        int humanId = StreamUtil.ReadInt(stream);
                        if (humanId == -1)
                        {
                            continue;
                        }
                        // ElementAt throws for an index past the end of the list; only -1 is
                        // treated as a missing human.
                        humans.AddElement(apdat_.humans_.ElementAt(humanId));
                    }
                }

                count = StreamUtil.ReadInt(stream);
                rewards_ = new Vector<Reward>();
                for (int i = 0; i < count; i++)
                {
                    Reward reward = new Reward();
                    reward.Deserialize(stream);
                    rewards_.AddElement(reward);
                }
                rewardMoney_ = StreamUtil.ReadLong(stream);
                rewardAnimMoney_ = StreamUtil.ReadLong(stream);
                rewardAnimFrame_ = StreamUtil.ReadInt(stream);
                rewardResearchPoint_ = StreamUtil.ReadLong(stream);
                rewardAnimResearchPoint_ = StreamUtil.ReadLong(stream);
                rewardAnimFrameResearchPoint_ = StreamUtil.ReadInt(stream);

                enemyOldHp_ = StreamUtil.ReadInt(stream);
                enemyHpFrame_ = StreamUtil.ReadInt(stream);
                residentHP_ = StreamUtil.ReadInt(stream);
                residentOldHp_ = StreamUtil.ReadInt(stream);
                residentHpFrame_ = StreamUtil.ReadInt(stream);
                residentMP_ = StreamUtil.ReadInt(stream);

                // Byte-sized counts match the byte casts in Serialize.
                int size = StreamUtil.ReadByte(stream);
                params_ = new Vector<int[]>();
                for (int i = 0; i < size; i++)
                {
                    int size2 = StreamUtil.ReadByte(stream);
                    int[] param = new int[size2];
                    for (int j = 0; j < size2; j++)
                    {
                        param[j] = StreamUtil.ReadInt(stream);
                    }
                    params_.AddElement(param);
                }

                count = StreamUtil.ReadInt(stream);
                ballets_ = new Vector<Ballet>();
                for (int i = 0; i < count; i++)
                {
                    Ballet ballet = new Ballet();
                    ballet.Deserialize(stream);
                    ballets_.AddElement(ballet);
                }

                size = StreamUtil.ReadByte(stream);
                script_ = new Vector<int[]>();
                for (int i = 0; i < size; i++)
                {
                    int size2 = StreamUtil.ReadByte(stream);
                    int[] script = new int[size2];
                    for (int j = 0; j < size2; j++)
                    {
                        script[j] = StreamUtil.ReadInt(stream);
                    }
                    script_.AddElement(script);
                }

                comboNum_ = StreamUtil.ReadInt(stream);
                comboFrame_ = StreamUtil.ReadInt(stream);
                comboDamage_ = StreamUtil.ReadInt(stream);
                comboFever_ = StreamUtil.ReadBoolean(stream);
                cost_ = StreamUtil.ReadInt(stream);
                costFrame_ = StreamUtil.ReadInt(stream);
                residentInterval_ = StreamUtil.ReadInt(stream);
                enemyInterval_ = StreamUtil.ReadInt(stream);

                count = StreamUtil.ReadInt(stream);
                // The array takes the saved length, not the four that Init creates.
                elementHumans_ = new Vector<Human>[count];
                for (int i = 0; i < count; i++)
                {
                    Vector<Human> v = new Vector<Human>();
                    elementHumans_[i] = v;
                    int size2 = StreamUtil.ReadInt(stream);
                    for (int j = 0; j < size2; j++)
                    {
                        int humanId = StreamUtil.ReadInt(stream);
                        if (humanId == -1)
                        {
                            continue;
                        }
                        v.AddElement(apdat_.humans_.ElementAt(humanId));
                    }
                }
                count = StreamUtil.ReadInt(stream);
                queueResident_ = new Vector<Human>();
                for (int i = 0; i < count; i++)
                {
                    int humanId = StreamUtil.ReadInt(stream);
                    if (humanId == -1)
                    {
                        continue;
                    }
                    queueResident_.AddElement(apdat_.humans_.ElementAt(humanId));
                }
                count = StreamUtil.ReadInt(stream);
                queueEnemy_ = new Vector<Human>();
                for (int i = 0; i < count; i++)
                {
                    int humanId = StreamUtil.ReadInt(stream);
                    if (humanId == -1)
                    {
                        continue;
                    }
                    queueEnemy_.AddElement(apdat_.humans_.ElementAt(humanId));
                }
                enemyAppearWait_ = StreamUtil.ReadInt(stream);
                battleEffectFrame_ = StreamUtil.ReadInt(stream);
                bonusReward_ = StreamUtil.ReadBoolean(stream);

                //Stage
                if (mapData_.type_ == MapData.TYPE_NORMAL)
                {
                    apdat_.frmStage_.state_ = StreamUtil.ReadInt(stream);
                    apdat_.frmStage_.frame_ = StreamUtil.ReadInt(stream);
                    apdat_.frmStage_.camX_ = StreamUtil.ReadInt(stream);
                    apdat_.frmStage_.camY_ = StreamUtil.ReadInt(stream);
                    apdat_.frmStage_.confirmLose_ = StreamUtil.ReadBoolean(stream);
                    apdat_.frmStage_.clearMap_ = StreamUtil.ReadBoolean(stream);
                    apdat_.frmStage_.finishStageWait_ = StreamUtil.ReadInt(stream);
                    apdat_.frmStage_.nextStageWait_ = StreamUtil.ReadInt(stream);
                    apdat_.frmStage_.bossWait_ = StreamUtil.ReadInt(stream);
                    int targetEnemy = StreamUtil.ReadInt(stream);
                    if (targetEnemy != -1)
                    {
                        apdat_.frmStage_.targetEnemy_ = apdat_.humans_.ElementAt(targetEnemy);
                    }
                    apdat_.frmStage_.selectEnemy_ = StreamUtil.ReadInt(stream);
                    count = StreamUtil.ReadInt(stream);
                    // Both item arrays are reallocated at the saved lengths, replacing whatever
                    // frmStage_ held before.
                    apdat_.frmStage_.syouhiItems_ = new bool[count];
                    for (int i = 0; i < count; i++)
                    {
                        apdat_.frmStage_.syouhiItems_[i] = StreamUtil.ReadBoolean(stream);
                    }
                    count = StreamUtil.ReadInt(stream);
                    apdat_.frmStage_.syouhiItemsFrame_ = new int[count];
                    for (int i = 0; i < count; i++)
                    {
                        apdat_.frmStage_.syouhiItemsFrame_[i] = StreamUtil.ReadInt(stream);
                    }
                    apdat_.frmStage_.frameSecond_ = StreamUtil.ReadInt(stream);
                    apdat_.frmStage_.nokoriSecondFrame_ = StreamUtil.ReadInt(stream);
                }
                else if (apdat_.frmDantaisen_ != null)
                {
                    apdat_.frmDantaisen_.state_ = StreamUtil.ReadInt(stream);
                    apdat_.frmDantaisen_.frame_ = StreamUtil.ReadInt(stream);
                    apdat_.frmDantaisen_.camX_ = StreamUtil.ReadInt(stream);
                    apdat_.frmDantaisen_.camY_ = StreamUtil.ReadInt(stream);
                    apdat_.frmDantaisen_.confirmLose_ = StreamUtil.ReadBoolean(stream);
                    apdat_.frmDantaisen_.clearMap_ = StreamUtil.ReadBoolean(stream);
                    apdat_.frmDantaisen_.finishStageWait_ = StreamUtil.ReadInt(stream);
                    apdat_.frmDantaisen_.frameSecond_ = StreamUtil.ReadInt(stream);
                    apdat_.frmDantaisen_.nokoriSecondFrame_ = StreamUtil.ReadInt(stream);
                }
            }
            finally
            {
                loading_ = false;
            }
        }

        /// <summary>
        /// Second phase of loading: runs Setup without refilling HP, MP or cost, so the values
        /// Deserialize restored are kept.
        /// </summary>
        public void DeserializeFinal()
        {
            Setup(true);
        }

        /// <summary>
        /// Creates empty collections and puts the command queue into append mode; called by the
        /// constructor before any map is set.
        /// </summary>
        public void Init()
        {
            params_ = new Vector<int[]>();
            damageHistoryResident_ = new Vector<int[]>();
            damageHistoryEnemy_ = new Vector<int[]>();
            ballets_ = new Vector<Ballet>();
            script_ = new Vector<int[]>();
            insertScriptIndex_ = -1;
            stageEnemies_ = new Vector<Vector<Human>>();
            rewards_ = new Vector<Reward>();
            elementHumans_ = new Vector<Human>[4];
            for (int i = 0; i < elementHumans_.Length; i++)
            {
                elementHumans_[i] = new Vector<Human>();
            }
            queueResident_ = new Vector<Human>();
            queueEnemy_ = new Vector<Human>();
        }

        /// <summary>
        /// Prepares the grid for play after SetMap or Deserialize. It recreates mapchips_ and
        /// onHumans_ as height-by-width arrays, moves any enemy whose row is outside 0 to 3 onto
        /// the top or bottom row center in the same column, and sets the lot bounds to the whole
        /// grid. Outside deserialization it fills the resident HP and MP pools to their maxima and
        /// resets cost. stageEnemies_ must contain stageIndex_, or ElementAt throws.
        /// </summary>
        public void Setup(bool deserialize = false)
        {
            setup_ = true;
            UpdateViewRange();
            Vector<Human> humans = stageEnemies_.ElementAt(stageIndex_);
            int w = GetWidthNum();
            int h = GetHeightNum();
            mapchips_ = JTool.MakeArray<int[][]>(new int[] { h, w });
            onHumans_ = JTool.MakeArray<int[][]>(new int[] { h, w });
            for (int i = 0; i < mapchips_.Length; i++)
            {
                for (int j = 0; j < mapchips_[i].Length; j++)
                {
                    mapchips_[i][j] = 0;
                }
            }
            for (int i = 0; i < stageEnemies_.Size(); i++)
            {
                Vector<Human> enemies = stageEnemies_.ElementAt(i);
                for (int j = 0; j < enemies.Size(); j++)
                {
                    Human human = enemies.ElementAt(j);
                    // Example: an enemy at y 200 has row (200 - 123) / 12 = 6, which is at least
                    // 4, so it moves to row 3 at y 165, keeping its column index; its pixel x
                    // changes with the row shear.
                    int[] indexes = GetCellLocation(human.x_, human.y_);
                    if (indexes[1] >= GetHeightNum())
                    {
                        int[] center = GetCellCenter(indexes[0], GetHeightNum() - 1);
                        human.x_ = center[0];
                        human.y_ = center[1];
                    }
                    else if (indexes[1] < 0)
                    {
                        int[] center = GetCellCenter(indexes[0], 0);
                        human.x_ = center[0];
                        human.y_ = center[1];
                    }

                }
            }

            lotLeft_ = 0;
            lotTop_ = 0;
            lotRight_ = mapchips_[0].Length - 1;
            lotBottom_ = mapchips_.Length - 1;
            setup_ = false;

            if (!deserialize)
            {
                // Dantaisen maps take the HP cap from the resident humans in battleHumans_, other
                // maps from the battle resident list; both take MP from the battle resident list.
                if (mapData_.type_ == MapData.TYPE_DANTAISEN)
                {
                    SetStageResidentsTotalHP(GetStageResidentsTotalHPMaxDantaisen());
                    SetStageResidentsTotalMP(GetStageResidentsTotalMPMax());
                }
                else
                {
                    SetStageResidentsTotalHP(GetStageResidentsTotalHPMax());
                    SetStageResidentsTotalMP(GetStageResidentsTotalMPMax());
                }
                cost_ = apdat_.GetCostMax();
                costFrame_ = 0;
            }
        }

        /// <summary>
        /// Switches to map and rebuilds the grids and stage list; with deserialize true it stops
        /// there. Otherwise it creates enemy humans for every stage, registering each in
        /// apdat_.battleHumans_, apdat_.humans_ and stageEnemies_. Dantaisen maps gather all
        /// enemies into one group at index 0; normal maps build one group per stage and place each
        /// enemy on a free cell. Enemy level is mapData_.level_ plus MapData.NANIDO_LEVEL indexed
        /// by save slot 67, plus the enemy's addLevel_.
        /// </summary>
        public void SetMap(MapData map, bool deserialize = false)
        {
            mapData_ = map;
            mapData_.new_ = false;
            mapData_.UpdateExpCache();
            stageIndex_ = 0;

            int w = GetWidthNum();
            int h = GetHeightNum();
            mapchips_ = JTool.MakeArray<int[][]>(new int[] { h, w });
            onHumans_ = JTool.MakeArray<int[][]>(new int[] { h, w });
            for (int i = 0; i < mapchips_.Length; i++)
            {
                for (int j = 0; j < mapchips_[i].Length; j++)
                {
                    mapchips_[i][j] = 0;
                }
            }
            stageList_ = map.GetStageList();
            if (deserialize)
            {
                return;
            }
            {
                MapGroupData mapGroup = mapData_.GetMapGroupData();
                bool specialCalled = false;
                if (mapData_.type_ == MapData.TYPE_DANTAISEN)
                {
                    stageEnemies_ = new Vector<Vector<Human>>();
                    stageEnemies_.AddElement(new Vector<Human>());
                    for (int k = 0; k < stageList_.Size(); k++)
                    {
                        Vector<Human> stageEnemy = stageEnemies_.FirstElement();
                        MapStageData stage = stageList_.ElementAt(k);
                        Vector<MapEnemyData> enemys = stage.GetEnemyList();
                        for (int l = 0; l < enemys.Size(); l++)
                        {
                            MapEnemyData enemy = enemys.ElementAt(l);
                            Human human = new Human(Human.TYPE_ENEMY, enemy.chara_);
                            human.stageIndex_ = 0;
                            human.stageEnemyIndex_ = enemy.id_;
                            // The dantaisen branch sets level, abilities, battle state and facing,
                            // but assigns no position, skill upgrade or HP bonus.
                            int level = mapData_.level_ + MapData.NANIDO_LEVEL[(int)apdat_.save_.ints[67]];
                            human.level_ = new SecureInt(level);
                            human.level_ = (SecureInt)((int)human.level_ + enemy.addLevel_);
                            human.InitializeKosei2Nouryoku();
                            human.InitBattle();
                            human.dir_ = 2;
                            stageEnemy.AddElement(human);
                            apdat_.battleHumans_.AddElement(human);
                            apdat_.humans_.AddElement(human);
                        }
                    }
                }
                else if (mapData_.type_ == MapData.TYPE_NORMAL)
                {
                    stageEnemies_ = new Vector<Vector<Human>>();
                    for (int k = 0; k < stageList_.Size(); k++)
                    {
                        stageEnemies_.AddElement(new Vector<Human>());
                        MapStageData stage = stageList_.ElementAt(k);
                    }
                    for (int k = 0; k < stageList_.Size(); k++)
                    {
                        // Moves the view to stage k so that CheckLot and GetCellCenter in the
                        // placement loop below work relative to that stage.
                        stageIndex_ = k;
                        UpdateViewRange();
                        MapStageData stage = stageList_.ElementAt(k);
                        Vector<MapEnemyData> enemys = stage.GetEnemyList();
                        // Local copies of stage k's view: left edge k * 240, half width 120, full
                        // width 240.
                        int viewX = stageIndex_ * 240;
                        int viewWidthHalf = 120;
                        int viewWidth = 240;
                        for (int l = 0; l < enemys.Size(); l++)
                        {
                            MapEnemyData enemydata = enemys.ElementAt(l);
                            Human enemy = new Human(Human.TYPE_ENEMY, enemydata.chara_);
                            enemy.stageIndex_ = k;
                            enemy.stageEnemyIndex_ = enemydata.id_;
                            int level = mapData_.level_ + MapData.NANIDO_LEVEL[(int)apdat_.save_.ints[67]];
                            enemy.level_ = new SecureInt(level);
                            enemy.level_ = (SecureInt)((int)enemy.level_ + enemydata.addLevel_);
                            enemy.InitializeKosei2Nouryoku();
                            // Skill upgrade: the effective level is mapData_.skillLevel_ plus
                            // (GetStarHyouzi() - 1) / 2. Each skill's attackId_ becomes the
                            // highest of the next skillLevel - 1 ids whose motion group matches
                            // the skill's current group; ids in another group are passed over, not
                            // a stopping point. Example: skillLevel_ 1 with GetStarHyouzi() 5
                            // gives 1 + 2 = 3, so ids attackId_ + 1 and + 2 are checked and the
                            // larger same-group one wins.
                            int skillLevel = mapData_.skillLevel_;
                            if (skillLevel > 0)
                            {
                                int star = (enemy.GetCharacter().GetStarHyouzi() - 1) / 2;
                                skillLevel += star;
                                if (skillLevel > 0)
                                {
                                    for (int j = 0; j < enemy.skill_.Size(); j++)
                                    {
                                        Skill skill = enemy.skill_.ElementAt(j);
                                        int baseAttackId = skill.attackId_;
                                        for (int m = 1; m < skillLevel; m++)
                                        {
                                            int attackId = skill.attackId_ + m;
                                            if (apdat_.attackMotionData_[attackId].group_ == skill.GetAttackMotionData().group_)
                                            {
                                                baseAttackId = attackId;
                                            }
                                        }
                                        skill.attackId_ = baseAttackId;
                                    }
                                }
                            }

                            // Up to five placement attempts. Each starts at a random row and a
                            // random column and scans every cell with wraparound, taking the first
                            // that passes the posY_ row filter, the posX_ horizontal filter, the
                            // grid bounds check and the occupancy checks. posY_ 1 and 2 keep the
                            // top or bottom half of the rows, 3 to 6 pin rows 0 to 3; any other
                            // value leaves rows free.
                            for (int m = 0; m < 5; m++)
                            {
                                int[] cellPos = new int[2];
                                int[] cellCenter = new int[2];
                                bool fountPos = false;
                                int start_yz = AppData.Random4battle(mapchips_.Length);
                                for (int yiz = 0; yiz < mapchips_.Length; yiz++)
                                {
                                    int yi = (yiz + start_yz) % mapchips_.Length;
                                    if (enemydata.posY_ == 1 && !(yi < mapchips_.Length / 2))
                                    {
                                        continue;
                                    }
                                    else if (enemydata.posY_ == 2 && !(mapchips_.Length / 2 <= yi))
                                    {
                                        continue;
                                    }
                                    else if (enemydata.posY_ == 3 && !(yi == 0))
                                    {
                                        continue;
                                    }
                                    else if (enemydata.posY_ == 4 && !(yi == 1))
                                    {
                                        continue;
                                    }
                                    else if (enemydata.posY_ == 5 && !(yi == 2))
                                    {
                                        continue;
                                    }
                                    else if (enemydata.posY_ == 6 && !(yi == 3))
                                    {
                                        continue;
                                    }
                                    int start_xiz = AppData.Random4battle(mapchips_[yi].Length);
                                    for (int xiz = 0; xiz < mapchips_[yi].Length; xiz++)
                                    {
                                        int xi = (xiz + start_xiz) % mapchips_[yi].Length;
                                        int[] center = GetCellCenter(xi, yi);
                                        // posX_ 0 to 3 need an in-lot center in the stage's right
                                        // half, left half, rightmost 60 pixels or leftmost 60
                                        // pixels; 4 and 5 need a center at or beyond the stage's
                                        // right or left edge on a cell outside the lot. Other
                                        // values leave columns free.
                                        if (enemydata.posX_ == 0 && !(viewX + viewWidthHalf <= center[0] && center[0] <= viewX + viewWidth && CheckLot(xi, yi)))
                                        {
                                            continue;
                                        }
                                        else if (enemydata.posX_ == 1 && !(viewX <= center[0] && center[0] <= (viewX + viewWidthHalf) && CheckLot(xi, yi)))
                                        {
                                            continue;
                                        }
                                        else if (enemydata.posX_ == 2 && !(viewX + viewWidthHalf + 60 <= center[0] && center[0] <= viewX + viewWidth && CheckLot(xi, yi)))
                                        {
                                            continue;
                                        }
                                        else if (enemydata.posX_ == 3 && !(viewX <= center[0] && center[0] <= (viewX + viewWidthHalf - 60) && CheckLot(xi, yi)))
                                        {
                                            continue;
                                        }
                                        else if (enemydata.posX_ == 4 && !(viewX + viewWidth <= center[0] && !CheckLot(xi, yi)))
                                        {
                                            continue;
                                        }
                                        else if (enemydata.posX_ == 5 && !(center[0] <= viewX && !CheckLot(xi, yi)))
                                        {
                                            continue;
                                        }

                                        if (!CheckDataRange(xi, yi))
                                        {
                                            continue;
                                        }
                                        bool already = false;
                                        for (int xj = 0; xj < CHARA_POS.Length; xj++)
                                        {
                                            int[] cp = GetCellLocation(CHARA_POS[xj][0], CHARA_POS[xj][1]);
                                            if (center[0] == cp[0] && center[1] == cp[1])
                                            {
                                                already = true;
                                                break;
                                            }
                                        }
                                        if (already)
                                        {
                                            continue;
                                        }
                                        // A cell already holding a battle human of the same stage
                                        // is rejected; enemies spawned earlier in this loop are
                                        // already in battleHumans_, so two enemies never take the
                                        // same cell.
                                        for (int xj = 0; xj < apdat_.battleHumans_.Size(); xj++)
                                        {
                                            Human act = apdat_.battleHumans_.ElementAt(xj);
                                            if (act.stageIndex_ != stageIndex_)
                                            {
                                                continue;
                                            }
                                            int[] ci = GetCellLocation(act.x_, act.y_);
                                            if (xi == ci[0] && yi == ci[1])
                                            {
                                                already = true;
                                                break;
                                            }
                                        }
                                        if (already)
                                        {
                                            continue;
                                        }
                                        fountPos = true;
                                        cellPos[0] = xi;
                                        cellPos[1] = yi;
                                        cellCenter = center;
                                        break;
                                    }
                                    if (fountPos)
                                    {
                                        break;
                                    }
                                }
                                // If no cell qualified, cellCenter is still the zero-filled array,
                                // so the enemy is placed at (0, 0) and the next attempt runs.
                                enemy.x_ = cellCenter[0];
                                enemy.y_ = cellCenter[1];
                                if (fountPos)
                                {
                                    break;
                                }
                            }

                            enemy.dir_ = 2;
                            enemy.InitBattle();
                            // The bonus is applied as a stage item, then HP and oldHp are set to
                            // the raised maximum so the enemy starts at full health.
                            if (enemydata.addHpPercent_ > 0)
                            {
                                enemy.AddStageItem(StageItemData.GetEnemyHpBonusItem(), enemydata.addHpPercent_, -1, -1, false);
                                enemy.hp_ = enemy.GetHpMax();
                                enemy.oldHp_ = enemy.hp_;
                            }
                            apdat_.battleHumans_.AddElement(enemy);
                            apdat_.humans_.AddElement(enemy);
                            Vector<Human> stageEnemy = stageEnemies_.ElementAt(stageIndex_);
                            stageEnemy.AddElement(enemy);
                            // Enemies of the first stage enter state 16 here; later stages get
                            // state 16 from ToNextStage.
                            if (stageIndex_ == 0)
                            {
                                enemy.ChangeState(16);
                            }

                            // Special spawn roll, made per enemy until one special human has
                            // spawned on this map. Save slot 58 is a persistent counter
                            // incremented modulo 500, and reaching 250 forces a spawn; otherwise,
                            // if any of the three yuudouTextData_ term scripts 17, 18 or 19
                            // passes, a spawn happens when Random4battle(mapGroup.metarudeyasusa_)
                            // returns 0.
                            int lotteryNum = 500;
                            bool executeLottery = false;
                            if (!specialCalled)
                            {
                                apdat_.save_.ints[58] = (SecureInt)(((int)apdat_.save_.ints[58] + 1) % lotteryNum);
                                if ((int)apdat_.save_.ints[58] == lotteryNum / 2)
                                {
                                    executeLottery = true;
                                }
                                if (!executeLottery)
                                {
                                    if (apdat_.CheckTermScript(apdat_.yuudouTextData_[17].findTermScript_, null)
                                            || apdat_.CheckTermScript(apdat_.yuudouTextData_[18].findTermScript_, null)
                                            || apdat_.CheckTermScript(apdat_.yuudouTextData_[19].findTermScript_, null))
                                    {
                                        if (AppData.Random4battle(mapGroup.metarudeyasusa_) == 0)
                                        {
                                            executeLottery = true;
                                        }
                                    }
                                }
                            }
                            if (executeLottery)
                            {
                                // Candidates are the non-null characters with flag 512; one is
                                // picked at random, given the map level plus NANIDO_LEVEL but not
                                // the enemy's addLevel_, and placed one step outside the stage,
                                // left at y 135 or right at y 159, snapped to a cell center.
                                Vector<Character> characters = new Vector<Character>();
                                for (int p = 0; p < apdat_.characters_.Length; p++)
                                {
                                    if (apdat_.characters_[p] == null)
                                    {
                                        continue;
                                    }
                                    if (!apdat_.characters_[p].Check(512))
                                    {
                                        continue;
                                    }
                                    characters.AddElement(apdat_.characters_[p]);
                                }
                                int idx = AppData.Random4battle(characters.Size());
                                Character editChara = characters.ElementAt(idx);
                                Human specialHuman = new Human(Human.TYPE_ENEMY, editChara.id_);
                                specialHuman.stageIndex_ = k;
                                specialHuman.level_ = new SecureInt(level);
                                specialHuman.InitializeKosei2Nouryoku();
                                specialHuman.dir_ = 2;
                                specialHuman.InitBattle();
                                int ra = AppData.Random4battle(2);
                                if (ra == 0)
                                {
                                    int[] cellCenter = GetCellLocation(viewX - STEP_X, 135);
                                    int[] center = GetCellCenter(cellCenter[0], cellCenter[1]);
                                    specialHuman.x_ = center[0];
                                    specialHuman.y_ = center[1];
                                }
                                else
                                {
                                    int[] cellCenter = GetCellLocation(viewX + viewWidth + STEP_X, 159);
                                    int[] center = GetCellCenter(cellCenter[0], cellCenter[1]);
                                    specialHuman.x_ = center[0];
                                    specialHuman.y_ = center[1];
                                }
                                apdat_.battleHumans_.AddElement(specialHuman);
                                apdat_.humans_.AddElement(specialHuman);
                                stageEnemy.AddElement(specialHuman);
                                if (stageIndex_ == 0)
                                {
                                    specialHuman.ChangeState(16);
                                }
                                specialCalled = true;
                            }


                        }
                    }
                    // Spawning walked stageIndex_ over every stage, so the first stage and its
                    // view are restored here.
                    stageIndex_ = 0;
                    UpdateViewRange();
                }
            }
        }

        /// <summary>
        /// Sets the view to the current stage alone: x = stageIndex_ * 240, width 240, height
        /// MAP_SCREEN_HEIGHT. Example: stage 2 covers x 480 to 720.
        /// </summary>
        public void UpdateViewRange()
        {
            int viewX = stageIndex_ * 240;
            int viewY = 0;
            int viewW = 240;
            int viewH = MAP_SCREEN_HEIGHT;
            UpdateViewRange(viewX, viewY, viewW, viewH);
        }

        /// <summary>
        /// Stores the view rectangle; every later cell conversion and lot check uses it.
        /// </summary>
        public void UpdateViewRange(int x, int y, int w, int h)
        {
            viewX_ = x;
            viewY_ = y;
            viewW_ = w;
            viewH_ = h;
        }

        /// <summary>
        /// Advances to the next stage unless already on the last. The new stage's enemies enter
        /// state 16, and the view becomes 480 pixels wide starting at the new stage's left edge;
        /// ToNextStageFinal narrows it back to one stage.
        /// </summary>
        public void ToNextStage()
        {
            if (stageIndex_ == stageList_.Size() - 1)
            {
                return;
            }
            stageIndex_ = AppData.ClampMax(stageIndex_ + 1, stageList_.Size() - 1);
            Vector<Human> humans = stageEnemies_.ElementAt(stageIndex_);
            for (int i = 0; i < humans.Size(); i++)
            {
                Human human = humans.ElementAt(i);
                human.ChangeState(16);
            }
            int viewX = stageIndex_ * 240;
            int viewY = 0;
            int viewW = 480;
            int viewH = MAP_SCREEN_HEIGHT;
            UpdateViewRange(viewX, viewY, viewW, viewH);
        }

        /// <summary>
        /// Completes a stage change. The view is narrowed before StartEnemies because StartEnemy's
        /// CheckLot reads it.
        /// </summary>
        public void ToNextStageFinal()
        {
            UpdateViewRange();
            StartEnemies();
            stageFrame_ = 0;
        }

        public void StartEnemies()
        {
            Vector<Human> humans = stageEnemies_.ElementAt(stageIndex_);
            for (int i = 0; i < humans.Size(); i++)
            {
                Human human = humans.ElementAt(i);
                StartEnemy(human);
            }
        }

        /// <summary>
        /// Clears the enemy's script and sets state 0, then switches to state 26 if its cell is
        /// inside the lot of the current view.
        /// </summary>
        public void StartEnemy(Human enemy)
        {
            enemy.ClearScript();
            enemy.ChangeState(0);
            int[] indexes = GetCellLocation(enemy.x_, enemy.y_);
            if (CheckLot(indexes[0], indexes[1]))
            {
                enemy.ChangeState(26);
            }
        }

        /// <summary>
        /// Stage indexes run from 0 to stageList_.Size() - 1.
        /// </summary>
        public bool IsLastStage()
        {
            if (stageIndex_ == stageList_.Size() - 1)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True when the next stage's bgSeb_ differs from the current one; false on the last stage.
        /// </summary>
        public bool IsChangeStage()
        {
            if (stageIndex_ == stageList_.Size() - 1)
            {
                return false;
            }
            MapStageData now = stageList_.ElementAt(stageIndex_);
            MapStageData next = stageList_.ElementAt(stageIndex_ + 1);
            if (now.bgSeb_ != next.bgSeb_)
            {
                return true;
            }
            return false;
        }

        public void AddReward(int type, float x, float y, float tx, float ty, int value)
        {
            Reward rewardEffect = new Reward(type, x, y, tx, ty, value);
            rewards_.AddElement(rewardEffect);
        }

        /// <summary>
        /// Counts rewards of one type that are still listed; Update removes a reward once its
        /// state_ reaches 3.
        /// </summary>
        public int GetRewardNum(int type)
        {
            int n = 0;
            for (int i = 0; i < rewards_.Size(); i++)
            {
                Reward r = rewards_.ElementAt(i);
                if (r.type_ == type)
                {
                    n++;
                }
            }
            return n;
        }

        /// <summary>
        /// Inclusive on all four edges, so a point exactly at viewX_ + viewW_ counts as inside.
        /// </summary>
        public bool CheckViewRange(int x, int y)
        {
            if (viewX_ <= x && x <= viewX_ + viewW_ && viewY_ <= y && y <= viewY_ + viewH_)
            {
                return true;
            }
            return false;
        }

        public long GetRewardMoney()
        {
            return rewardMoney_;
        }

        /// <summary>
        /// Value to show while the money counter animates: during the 20 frames after
        /// AddRewardMoney it eases from the old total to the new, with frame = 20 - frames left.
        /// Example: after adding 50 to 100, the next Update leaves 19 frames and this returns
        /// Graph.Easing(100, 150, 20, 1, 80).
        /// </summary>
        public long GetDrawRewardMoney()
        {
            if (rewardAnimFrame_ > 0)
            {
                int frame = 20 - rewardAnimFrame_;
                long numTmp = (long)Graph.Easing(rewardAnimMoney_, rewardMoney_, 20, frame, 80);
                return numTmp;
            }
            return rewardMoney_;
        }

        /// <summary>
        /// The animation starts from the real total before the add, not from the displayed value,
        /// so a second add during an animation makes the display jump to the previous real total.
        /// </summary>
        public void AddRewardMoney(long value)
        {
            rewardAnimMoney_ = rewardMoney_;
            rewardAnimFrame_ = 20;
            rewardMoney_ += value;
        }

        public long GetRewardResearchPoint()
        {
            return rewardResearchPoint_;
        }

        /// <summary>
        /// Same easing as the money counter, applied to research points.
        /// </summary>
        public long GetDrawRewardResearchPoint()
        {
            if (rewardAnimFrameResearchPoint_ > 0)
            {
                int frame = 20 - rewardAnimFrameResearchPoint_;
                long numTmp = (long)Graph.Easing(rewardAnimResearchPoint_, rewardResearchPoint_, 20, frame, 80);
                return numTmp;
            }
            return rewardResearchPoint_;
        }

        /// <summary>
        /// Same restart rule as AddRewardMoney.
        /// </summary>
        public void AddRewardResearchPoint(long value)
        {
            rewardAnimResearchPoint_ = rewardResearchPoint_;
            rewardAnimFrameResearchPoint_ = 20;
            rewardResearchPoint_ += value;
        }

        /// <summary>
        /// Per-frame step, in this order: reward animation counters and stage frame, reward
        /// effects, delayed params that can change resident HP, popup row ageing, occupancy, attack
        /// order and finally the command queue.
        /// </summary>
        public void Update()
        {
            if (rewardAnimFrame_ > 0)
            {
                rewardAnimFrame_--;
            }
            else
            {
                // Once the animation has ended, the start value follows the real total so the next
                // add eases from the current value.
                rewardAnimMoney_ = rewardMoney_;
            }
            if (rewardAnimFrameResearchPoint_ > 0)
            {
                rewardAnimFrameResearchPoint_--;
            }
            else
            {
                rewardAnimResearchPoint_ = rewardResearchPoint_;
            }
            stageFrame_++;

            //報酬データ更新
            for (int i = rewards_.Size() - 1; i >= 0; i--)
            {
                // Walks backwards so RemoveElementAt does not skip the following reward.
                Reward r = rewards_.ElementAt(i);
                r.Update();
                if (r.state_ == 3)
                {
                    rewards_.RemoveElementAt(i);
                }
            }

            //パラメータデータ更新
            UpdateParams();

            // Only the oldest popup row ages, one frame per Update; it is dropped once its age
            // passes 20, and the next row then continues from its own age.
            if (damageHistoryEnemy_.Size() > 0)
            {
                int[] history = damageHistoryEnemy_.FirstElement();
                history[3]++;
                if (history[3] > 20)
                {
                    damageHistoryEnemy_.RemoveElementAt(0);
                }
            }
            if (damageHistoryResident_.Size() > 0)
            {
                int[] history = damageHistoryResident_.FirstElement();
                history[3]++;
                if (history[3] > 20)
                {
                    damageHistoryResident_.RemoveElementAt(0);
                }
            }

            UpdateOnHumans();
            UpdateHumanAttackInfo();

            Script();
        }

        /// <summary>
        /// Zeroes every occupancy mask before a rebuild.
        /// </summary>
        public void ClearOnHumans()
        {
            for (var i = 0; i < onHumans_.Length; i++)
            {
                for (var j = 0; j < onHumans_[i].Length; j++)
                {
                    onHumans_[i][j] = 0;
                }
            }
        }

        public void UpdateOnHumans()
        {
            UpdateOnHumans(null, false);
        }

        /// <summary>
        /// Rebuilds onHumans_ from apdat_.battleHumans_, skipping the excluded human, invisible
        /// humans, humans at 0 HP or below and humans whose own cell is off the grid. Each
        /// remaining human marks every in-grid cell of its body footprint, taken from
        /// AppData.BODY_CELL_LOCATION by body size, or entry 1 when light_check is set. Footprint
        /// cells off the grid are skipped, so a body near an edge marks only its in-grid part.
        /// </summary>
        public void UpdateOnHumans(Human exclude, bool light_check)
        {
            ClearOnHumans();
            for (var i = 0; i < apdat_.battleHumans_.Size(); i++)
            {
                var human = apdat_.battleHumans_.ElementAt(i);
                if (human == exclude)
                {
                    continue;
                }
                if (!human.Visible() || human.hp_ <= 0)
                {
                    continue;
                }
                var cellLocation = GetCellLocation(human.x_, human.y_);
                if (!CheckDataRange(cellLocation[0], cellLocation[1]))
                {
                    continue;
                }
                var bodyCells = AppData.BODY_CELL_LOCATION[human.GetCharacter().bodySize_];
                if (light_check)
                {
                    bodyCells = AppData.BODY_CELL_LOCATION[1];
                }
                for (var j = 0; j < bodyCells.Length; j++)
                {
                    var onHumanX = cellLocation[0] + bodyCells[j][0];
                    var onHumanY = cellLocation[1] + bodyCells[j][1];
                    if (!CheckDataRange(onHumanX, onHumanY))
                    {
                        continue;
                    }
                    onHumans_[onHumanY][onHumanX] = BitUtil.On(onHumans_[onHumanY][onHumanX], 1 << human.type_);
                    if (human.state_ != 0)
                    {
                        onHumans_[onHumanY][onHumanX] = BitUtil.On(onHumans_[onHumanY][onHumanX], ONHUMAN_DONT_NORMAL);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds _chk_attack_humans from visible, living humans on lot cells, with enemies
        /// limited to the current stage. Humans in an attack state are each inserted at index 0, so
        /// the last one found ends up first. Humans in state 25 are slotted in by comparison with
        /// the list so far, and all remaining humans are appended in a second pass. The finished
        /// order then drives the attackWait_ countdown below.
        /// </summary>
        public void UpdateHumanAttackInfo()
        {
            _chk_attack_humans.RemoveAllElements();
            for (int i = 0; i < apdat_.battleHumans_.Size(); i++)
            {
                Human human = apdat_.battleHumans_.ElementAt(i);
                if (!human.Visible() || human.GetHp() <= 0)
                {
                    continue;
                }
                if (human.type_ == Human.TYPE_ENEMY && human.stageIndex_ != apdat_.stageMap_.stageIndex_)
                {
                    continue;
                }
                int[] cell = GetCellLocation(human.x_, human.y_);
                if (!CheckLot(cell[0], cell[1]))
                {
                    continue;
                }
                if (human.IsAttackState())
                {
                    _chk_attack_humans.InsertElementAt(human, 0);
                }
                else if (human.state_ == 25)
                {
                    // A state-25 human goes before the first state-25 entry with a larger
                    // attackWait_; on equal waits, before it when this human has an attack skill
                    // for attackId_ or a smaller attackUniqueId_. An enemy with an attack skill
                    // goes before the first attacking entry, which sits at the front. Example:
                    // entries with waits 3 and 7, a newcomer with wait 5 goes between them; with
                    // no match it is appended.
                    bool inserted = false;
                    for (int j = 0; j < _chk_attack_humans.Size(); j++)
                    {
                        Human attack_human = _chk_attack_humans.ElementAt(j);
                        if (attack_human.state_ == 25)
                        {
                            if (attack_human.state_ == 25 && human.attackWait_ == attack_human.attackWait_)
                            {
                                if (human.GetAttackSkill(human.attackId_) != null)
                                {
                                    _chk_attack_humans.InsertElementAt(human, j);
                                    inserted = true;
                                    break;
                                }
                                if (human.attackUniqueId_ < attack_human.attackUniqueId_)
                                {
                                    _chk_attack_humans.InsertElementAt(human, j);
                                    inserted = true;
                                    break;
                                }
                            }
                            else if (human.attackWait_ < attack_human.attackWait_)
                            {
                                _chk_attack_humans.InsertElementAt(human, j);
                                inserted = true;
                                break;
                            }
                        }
                        else if (attack_human.IsAttackState()
                                && human.type_ == Human.TYPE_ENEMY)
                        {
                            if (human.GetAttackSkill(human.attackId_) != null)
                            {
                                _chk_attack_humans.InsertElementAt(human, j);
                                inserted = true;
                                break;
                            }
                        }
                    }
                    if (!inserted)
                    {
                        _chk_attack_humans.AddElement(human);
                    }
                }
            }
            for (int i = 0; i < apdat_.battleHumans_.Size(); i++)
            {
                Human human = apdat_.battleHumans_.ElementAt(i);
                if (!human.Visible() || human.GetHp() <= 0)
                {
                    continue;
                }
                if (human.type_ == Human.TYPE_ENEMY && human.stageIndex_ != apdat_.stageMap_.stageIndex_)
                {
                    continue;
                }
                int[] cell = GetCellLocation(human.x_, human.y_);
                if (!CheckLot(cell[0], cell[1]))
                {
                    continue;
                }
                if (human.state_ == 25 || human.IsAttackState())
                {
                    continue;
                }
                _chk_attack_humans.AddElement(human);
            }
            // Humans with an active skill or high tension lose one wait every frame. Others lose
            // one only when the list head is in state 25, 2 or 0 and they are in one of those
            // states too. When the head is in any other state, idle humans with wait below 5 get 5
            // added, so their waits stay at 5 or more; all decrements clamp at 0.
            if (_chk_attack_humans.Size() > 0)
            {
                int value = 1;
                for (int i = 0; i < _chk_attack_humans.Size(); i++)
                {
                    Human human = _chk_attack_humans.ElementAt(i);
                    if (human.IsSkill())
                    {
                        human.attackWait_ = AppData.ClampMin(human.attackWait_ - value, 0);
                    }
                    else if (human.IsHighTension())
                    {
                        human.attackWait_ = AppData.ClampMin(human.attackWait_ - value, 0);
                    }
                }
                Human human_top = _chk_attack_humans.FirstElement();
                if (human_top.state_ == 25 || human_top.state_ == 2 || human_top.state_ == 0)
                {
                    for (int i = 0; i < _chk_attack_humans.Size(); i++)
                    {
                        Human human = _chk_attack_humans.ElementAt(i);
                        if (human.IsSkill() || human.IsHighTension())
                        {
                            continue;
                        }
                        if (human.state_ == 25 || human.state_ == 2 || human.state_ == 0)
                        {
                            human.attackWait_ = AppData.ClampMin(human.attackWait_ - value, 0);
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < _chk_attack_humans.Size(); i++)
                    {
                        Human human = _chk_attack_humans.ElementAt(i);
                        if (human.IsSkill())
                        {
                            continue;
                        }
                        if (human.IsAttackState())
                        {
                            continue;
                        }
                        if (human.attackWait_ < 5)
                        {
                            human.attackWait_ += 5;
                        }

                    }
                }
            }

            // Logs the order each frame when the stage info config flag is on.
            if (cfg.MyConfig.PRINT_STAGE_INFO)
            {
                for (int i = 0; i < _chk_attack_humans.Size(); i++)
                {
                    Human human = _chk_attack_humans.ElementAt(i);
                    Log.Info("@@ " + i + " " + human.GetName() + " " + human.state_ + " " + human.frame_ + " " + human.attackWait_ + " " + human.attackUniqueId_);
                }
            }
        }

        /// <summary>
        /// Counts rewards of types 0, 5, 6 and 7 that are in state 5 and have reached
        /// Reward.END_FRAME_APPEAR.
        /// </summary>
        public int GetRewardTakarabakoNum()
        {
            int num = 0;
            for (int i = 0; i < rewards_.Size(); i++)
            {
                Reward reward = rewards_.ElementAt(i);
                if (reward.type_ == 0 && reward.state_ == 5 && reward.frame_ >= Reward.END_FRAME_APPEAR)
                {
                    num++;
                }
                if (reward.type_ == 5 && reward.state_ == 5 && reward.frame_ >= Reward.END_FRAME_APPEAR)
                {
                    num++;
                }
                if (reward.type_ == 6 && reward.state_ == 5 && reward.frame_ >= Reward.END_FRAME_APPEAR)
                {
                    num++;
                }
                if (reward.type_ == 7 && reward.state_ == 5 && reward.frame_ >= Reward.END_FRAME_APPEAR)
                {
                    num++;
                }
            }
            return num;
        }

        /// <summary>
        /// Same state and frame condition, limited to types 0 and 7 that report IsRare.
        /// </summary>
        public int GetRewardTakarabakoRareNum()
        {
            int num = 0;
            for (int i = 0; i < rewards_.Size(); i++)
            {
                Reward reward = rewards_.ElementAt(i);
                if (reward.type_ == 0 && reward.state_ == 5 && reward.frame_ >= Reward.END_FRAME_APPEAR && reward.IsRare())
                {
                    num++;
                }
                if (reward.type_ == 7 && reward.state_ == 5 && reward.frame_ >= Reward.END_FRAME_APPEAR && reward.IsRare())
                {
                    num++;
                }
            }
            return num;
        }

        /// <summary>
        /// Example: stage 1 has its center at x 360.
        /// </summary>
        public int GetStageCenterX(int stageIndex)
        {
            return stageIndex * 240 + 120;
        }

        /// <summary>
        /// Deals a 9999 hit from each enemy to itself, for every enemy of that stage not already in
        /// state 15.
        /// </summary>
        public void DieAllEnemy(int stageIndex)
        {
            Vector<Human> humans = stageEnemies_.ElementAt(stageIndex);
            for (int i = 0; i < humans.Size(); i++)
            {
                Human human = humans.ElementAt(i);
                if (human.state_ != 15)
                {
                    human.Damage(human, 9999, false, true, -1, -1);
                }
            }
        }

        public Vector<Human> GetEnemies()
        {
            return GetEnemies(stageIndex_);
        }

        public Vector<Human> GetEnemies(int stageIndex)
        {
            return stageEnemies_.ElementAt(stageIndex);
        }

        public int GetAvailableEnemyCount()
        {
            return GetAvailableEnemyCount(stageIndex_);
        }

        /// <summary>
        /// Counts enemies with HP above 0, whether visible or not.
        /// </summary>
        public int GetAvailableEnemyCount(int stageIndex)
        {
            int count = 0;
            Vector<Human> humans = stageEnemies_.ElementAt(stageIndex);
            for (int i = 0; i < humans.Size(); i++)
            {
                Human human = humans.ElementAt(i);
                if (human.GetHp() > 0)
                {
                    count++;
                }
            }
            return count;
        }

        public int GetStageEnemiesTotalHPMax(int stageIndex)
        {
            int sum = 0;
            Vector<Human> humans = stageEnemies_.ElementAt(stageIndex);
            for (int i = 0; i < humans.Size(); i++)
            {
                Human human = humans.ElementAt(i);
                sum += human.GetHpMax();
            }
            return sum;
        }

        public int GetStageEnemiesTotalHP(int stageIndex)
        {
            int sum = 0;
            Vector<Human> humans = stageEnemies_.ElementAt(stageIndex);
            for (int i = 0; i < humans.Size(); i++)
            {
                Human human = humans.ElementAt(i);
                sum += human.GetHp();
            }
            return sum;
        }

        /// <summary>
        /// Sum of max HP over the battle resident list, skipping null slots; it caps the pooled
        /// residentHP_ and is recomputed on every clamp, so a roster change moves the cap.
        /// </summary>
        public int GetStageResidentsTotalHPMax()
        {
            Vector<Human> humans = apdat_.GetBattleResidentList();
            int sum = 0;
            for (int i = 0; i < humans.Size(); i++)
            {
                Human human = humans.ElementAt(i);
                if (human == null)
                {
                    continue;
                }
                sum += human.GetHpMax();
            }
            return sum;
        }

        public int GetStageResidentsTotalHP()
        {
            return residentHP_;
        }

        /// <summary>
        /// Sets the pool without a bar animation, since the frame is 0 and the old value equals the
        /// new; the value is clamped to 0 and the cap.
        /// </summary>
        public void SetStageResidentsTotalHP(int value)
        {
            residentHpFrame_ = 0;
            residentHP_ = AppData.Clamp(value, 0, GetStageResidentsTotalHPMax());
            residentOldHp_ = GetStageResidentsTotalHP();
        }

        /// <summary>
        /// Starts the 25-frame bar animation from the current pool before changing it. Example:
        /// pool 300 with cap 500, add 250: old value 300, new value clamped to 500.
        /// </summary>
        public void AddStageResidentsTotalHP(int add)
        {
            residentHpFrame_ = EFFECT_HP_FRAME_MAX;
            residentOldHp_ = GetStageResidentsTotalHP();
            residentHP_ = AppData.Clamp(residentHP_ + add, 0,
                    GetStageResidentsTotalHPMax());
        }

        /// <summary>
        /// Example: pool 40, sub 100 gives 0, which IsStageLose then reports.
        /// </summary>
        public void SubStageResidentsTotalHP(int sub)
        {
            residentHpFrame_ = EFFECT_HP_FRAME_MAX;
            residentOldHp_ = GetStageResidentsTotalHP();
            residentHP_ = AppData.Clamp(residentHP_ - sub, 0,
                    GetStageResidentsTotalHPMax());
        }

        /// <summary>
        /// Variant that sums max HP over resident humans in apdat_.battleHumans_ instead of the
        /// battle resident list; Setup uses it for dantaisen maps.
        /// </summary>
        public int GetStageResidentsTotalHPMaxDantaisen()
        {
            int sum = 0;
            for (int i = 0; i < apdat_.battleHumans_.Size(); i++)
            {
                Human human = apdat_.battleHumans_.ElementAt(i);
                if (human.type_ != Human.TYPE_RESIDENT)
                {
                    continue;
                }
                sum += human.GetHpMax();
            }
            return sum;
        }

        public int GetStageResidentsTotalHPDantaisen()
        {
            int sum = 0;
            for (int i = 0; i < apdat_.battleHumans_.Size(); i++)
            {
                Human human = apdat_.battleHumans_.ElementAt(i);
                if (human.type_ != Human.TYPE_RESIDENT)
                {
                    continue;
                }
                sum += human.GetHp();
            }
            return sum;
        }

        /// <summary>
        /// Sets the pool to the live sum of resident HP in battleHumans_, after starting the bar
        /// animation from the previous pool value.
        /// </summary>
        public void SubStageResidentsTotalHPDantaisen(int sub)
        {
            residentHpFrame_ = EFFECT_HP_FRAME_MAX;
            residentOldHp_ = GetStageResidentsTotalHP();
            residentHP_ = GetStageResidentsTotalHPDantaisen();
        }

        /// <summary>
        /// MP cap, summed the same way as the HP cap over the battle resident list.
        /// </summary>
        public int GetStageResidentsTotalMPMax()
        {
            Vector<Human> humans = apdat_.GetBattleResidentList();
            int sum = 0;
            for (int i = 0; i < humans.Size(); i++)
            {
                Human human = humans.ElementAt(i);
                if (human == null)
                {
                    continue;
                }
                sum += human.GetMpMax();
            }
            return sum;
        }

        public int GetStageResidentsTotalMP()
        {
            return residentMP_;
        }

        /// <summary>
        /// Clamped to 0 and the current MP cap.
        /// </summary>
        public void SetStageResidentsTotalMP(int value)
        {
            residentMP_ = AppData.Clamp(value, 0, GetStageResidentsTotalMPMax());
        }

        /// <summary>
        /// Clamped to 0 and the current MP cap.
        /// </summary>
        public void AddStageResidentsTotalMP(int add)
        {
            residentMP_ = AppData.Clamp(residentMP_ + add, 0,
                    GetStageResidentsTotalMPMax());
        }

        public void SubStageResidentsTotalMP(int sub)
        {
            residentMP_ = AppData.Clamp(residentMP_ - sub, 0,
                    GetStageResidentsTotalMP());
        }

        public void SubStageEnemyTotalHP(int sub)
        {
            enemyHpFrame_ = EFFECT_HP_FRAME_MAX;
            enemyOldHp_ = GetStageEnemiesTotalHP(stageIndex_);
        }

        /// <summary>
        /// BGM id of the current stage's MapStageData.
        /// </summary>
        public int GetBGM()
        {
            MapStageData mapStage = stageList_.ElementAt(stageIndex_);
            return mapStage.bgm_;
        }

        /// <summary>
        /// True when every enemy of the stage is in state 15; a stage with no enemies counts as
        /// finished.
        /// </summary>
        public bool IsStageFinish(int stageIndex)
        {
            Vector<Human> humans = stageEnemies_.ElementAt(stageIndex);
            for (int i = 0; i < humans.Size(); i++)
            {
                Human human = humans.ElementAt(i);
                if (human.state_ != 15)
                {
                    return false;
                }
            }
            return true;
        }

        public bool IsStageWin()
        {
            return IsStageWin(stageIndex_);
        }

        /// <summary>
        /// True when no enemy of the stage has HP above 0; an empty stage counts as won.
        /// </summary>
        public bool IsStageWin(int stageIndex)
        {
            Vector<Human> humans = stageEnemies_.ElementAt(stageIndex);
            for (int i = 0; i < humans.Size(); i++)
            {
                Human human = humans.ElementAt(i);
                if (human.GetHp() > 0)
                {
                    return false;
                }
            }
            return true;
        }

        public bool IsStageLose()
        {
            return IsStageLose(stageIndex_);
        }

        /// <summary>
        /// True once the pooled resident HP reaches 0.
        /// </summary>
        public bool IsStageLose(int stageIndex)
        {
            if (GetStageResidentsTotalHP() > 0)
            {
                return false;
            }
            return true;
        }

        public bool IsStageAllDeathEnemy()
        {
            return IsStageAllDeathEnemy(stageIndex_);
        }

        /// <summary>
        /// True when no enemy of the stage is visible; dead but still visible enemies keep it
        /// false.
        /// </summary>
        public bool IsStageAllDeathEnemy(int stageIndex)
        {
            Vector<Human> humans = stageEnemies_.ElementAt(stageIndex);
            for (int i = 0; i < humans.Size(); i++)
            {
                Human human = humans.ElementAt(i);
                if (human.Visible())
                {
                    return false;
                }
            }
            return true;
        }

        public void KillEnemy()
        {
            KillHumans(stageEnemies_.ElementAt(stageIndex_));
        }

        /// <summary>
        /// Calls kill_human on every visible resident in battleHumans_.
        /// </summary>
        public void KillResident()
        {
            for (int i = 0; i < apdat_.battleHumans_.Size(); i++)
            {
                Human human = apdat_.battleHumans_.ElementAt(i);
                if (human.type_ != Human.TYPE_RESIDENT)
                {
                    continue;
                }
                if (!human.Visible())
                {
                    continue;
                }
                human.kill_human(null);
            }
        }

        /// <summary>
        /// Invisible humans are skipped, and enemies already at 0 HP or below are not killed again;
        /// residents are killed regardless of HP.
        /// </summary>
        public void KillHumans(Vector<Human> humans)
        {
            for (int i = 0; i < humans.Size(); i++)
            {
                Human human = humans.ElementAt(i);
                if (!human.Visible())
                {
                    continue;
                }
                if (human.type_ == Human.TYPE_ENEMY)
                {
                    if (human.GetHp() <= 0)
                    {
                        continue;
                    }
                }
                human.KillHuman(null);
            }
        }

        /// <summary>
        /// Compares element 0 of each params_ entry against type.
        /// </summary>
        public bool ExistParams(int type)
        {
            for (int i = 0; i < params_.Size(); i++)
            {
                int[] param = (int[])params_.ElementAt(i);
                if (param[0] == type)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Queues a resident HP recovery that UpdateParams applies after 10 frames; a value of 0
        /// queues nothing.
        /// </summary>
        public void AddParamsRecovery(int value)
        {
            if (value == 0)
            {
                return;
            }

            int[] recovery = { 0, 10, value };
            params_.AddElement(recovery);
        }

        /// <summary>
        /// Counts every entry down by one frame, iterating backwards so removal is safe. On
        /// reaching 0 the entry is removed and, for type 0, its value is added to the resident pool
        /// with a bar animation.
        /// </summary>
        public void UpdateParams()
        {
            for (int i = params_.Size() - 1; i >= 0; i--)
            {
                int[] param = (int[])params_.ElementAt(i);
                param[1]--;// ﾌﾚｰﾑ
                if (param[1] == 0)
                {
                    params_.RemoveElementAt(i);
                    if (param[0] == 0)
                    {
                        AddStageResidentsTotalHP(param[2]);
                    }
                }
            }
        }

        /// <summary>
        /// Shorthand that hides the popup, applies no overwrite value and runs as a direct use.
        /// </summary>
        public bool UseItem(StageItemData item, Human human, Human target,
                Skill skill)
        {
            return UseItem(item, human, target, skill, true, -1, false);
        }

        /// <summary>
        /// Applies a stage item or skill effect. It resolves a target, builds the target list from
        /// the item flags, then runs each effect block whose kouka the item has, in a fixed order,
        /// so one item can carry several effects. A given skill supplies value, frame and count in
        /// place of the item's; overwrite_value replaces the value for HP, MP and combo effects.
        /// Returns false for a null item or when a kouka 27 or 28 block finds nobody outside a
        /// script; true otherwise.
        /// </summary>
        public bool UseItem(StageItemData item, Human human, Human target,
                Skill skill, bool hide_popup, int overwrite_value = -1, bool script = false)
        {
            if (item == null)
            {
                return false;
            }

            string popupMessage = null;

            if (skill != null && human != null)
            {
                Log.Info("@@ useItem " + human.GetName() + " " + skill.GetName() + " " + skill.GetValue() + " " + skill.GetFrame());
            }

            // With no explicit target, a resident uses the stage screen's targetEnemy_ or else its
            // own attack target; an enemy uses its attack target.
            if (target == null)
            {
                if (human.type_ == Human.TYPE_RESIDENT)
                {
                    if (apdat_.frmStage_.targetEnemy_ != null)
                    {
                        target = apdat_.frmStage_.targetEnemy_;
                    }
                    else
                    {
                        target = human.GetAttackTarget();
                    }
                }
                else if (human.type_ == Human.TYPE_ENEMY)
                {
                    target = human.GetAttackTarget();
                }
            }
            // With flag 4, a resident or null user gets all visible living enemies of the current
            // stage when flag 2 is set, else the single target; an enemy user gets all visible
            // living residents with flag 2, else the target. Without flag 4, flag 2 selects all
            // visible living residents and otherwise the user alone.
            Vector<Human> targets = new Vector<Human>();
            if (item.Check(4))
            {
                if (human == null || human.type_ == Human.TYPE_RESIDENT)
                {
                    if (item.Check(2))
                    {
                        Vector<Human> enemys = GetEnemies();
                        for (int i = 0; i < enemys.Size(); i++)
                        {
                            Human act = enemys.ElementAt(i);
                            if (!act.Visible() || act.GetHp() <= 0)
                            {
                                continue;
                            }
                            targets.AddElement(act);
                        }
                    }
                    else
                    {
                        targets.AddElement(target);
                    }
                }
                else
                {
                    if (item.Check(2))
                    {
                        for (int i = 0; i < apdat_.battleHumans_.Size(); i++)
                        {
                            Human act = apdat_.battleHumans_.ElementAt(i);
                            if (act.type_ != Human.TYPE_RESIDENT)
                            {
                                continue;
                            }
                            if (!act.Visible() || act.GetHp() <= 0)
                            {
                                continue;
                            }
                            targets.AddElement(act);
                        }
                    }
                    else
                    {
                        targets.AddElement(target);
                    }
                }
            }
            else
            {
                if (item.Check(2))
                {
                    for (int i = 0; i < apdat_.battleHumans_.Size(); i++)
                    {
                        Human act = apdat_.battleHumans_.ElementAt(i);
                        if (act.type_ != Human.TYPE_RESIDENT)
                        {
                            continue;
                        }
                        if (!act.Visible() || act.GetHp() <= 0)
                        {
                            continue;
                        }
                        targets.AddElement(act);
                    }
                }
                else
                {
                    targets.AddElement(human);
                }
            }

            // Each target gets the item as a stage item with the resolved value, frame and count,
            // then HighTension is called on it.
            if (item.CheckItemKouka(6))
            {
                for (int i = 0; i < targets.Size(); i++)
                {
                    Human act = targets.ElementAt(i);
                    int value = item.value_;
                    int frame = item.frame_;
                    int count = item.count_;
                    if (skill != null)
                    {
                        value = skill.GetValue();
                        frame = skill.GetFrame();
                        count = skill.GetCount();
                    }
                    act.AddStageItem(item, value, frame, count, true);
                    act.HighTension();
                }
            }

            //増殖
            if (item.CheckItemKouka(7))
            {
                // Each target produces a human through AddStageItemBunshin, repeated loopNum times
                // when the skill motion loops; for an enemy user the result joins the current
                // stage's enemy group. It moves to the last in-lot cell among the target's offsets
                // for its facing, ATK_LOCATION_R when dir_ is 1 and ATK_LOCATION_D otherwise, or
                // to the target's own cell when none is in the lot.
                int frame = item.frame_;
                if (skill != null)
                {
                    frame = skill.GetFrame();
                }
                int loopNum = 1;
                if (skill != null && skill.GetAttackMotionData().loopNum_ > 1)
                {
                    loopNum = skill.GetAttackMotionData().loopNum_;
                }
                for (int l = 0; l < loopNum; l++)
                {
                    for (int i = 0; i < targets.Size(); i++)
                    {
                        Human target2 = targets.ElementAt(i);
                        Human bunshin = target2.AddStageItemBunshin(item, true);
                        if (human.type_ == Human.TYPE_ENEMY)
                        {
                            GetEnemies().AddElement(bunshin);
                        }
                        if (bunshin != null)
                        {
                            bunshin.y_ = target2.y_;
                            int[] indexes = GetCellLocation(target2.x_, target2.y_);
                            int[][] cellDirOffset;
                            if (target2.dir_ == 1)
                            {
                                cellDirOffset = AppData.ATK_LOCATION_R[target2.GetCharacter().bodySize_];
                            }
                            else
                            {
                                cellDirOffset = AppData.ATK_LOCATION_D[target2.GetCharacter().bodySize_];
                            }
                            int[] indexInArray = null;
                            for (int j = 0; j < cellDirOffset.Length; j++)
                            {
                                int x = indexes[0] + cellDirOffset[j][0];
                                int y = indexes[1] + cellDirOffset[j][1];

                                if (!CheckLot(x, y))
                                {
                                    continue;
                                }
                                indexInArray = new int[] { x, y };
                            }
                            if (indexInArray == null)
                            {
                                indexInArray = indexes;
                            }
                            int[] center = GetCellCenter(indexInArray[0], indexInArray[1]);
                            // Sequence for the new human: state 1, a wait of l * 10 frames so each
                            // loop starts 10 frames after the previous one, state 0, a jump to the
                            // chosen cell with frame_ and jumpFrame_ preset to 5, a 15-frame wait,
                            // then state 25.
                            bunshin.ChangeState(1);
                            bunshin.AddCommandWait(l * 10);
                            bunshin.AddCommandState(0);
                            bunshin.Jump(center[0], center[1], 80);
                            bunshin.frame_ = 5;
                            bunshin.jumpFrame_ = 5;
                            bunshin.AddCommandWait(15, false);
                            bunshin.AddCommandState(25);
                        }
                    }
                }
            }

            // Starting at a random offset, residents not already in battle whose element matches
            // the item's (any element when element_ is -1) are collected, keeping at most eight;
            // once eight are kept, a newcomer replaces the first kept resident with a lower level.
            // One kept resident then yields a human through AddStageItemBunshin that enters at 60
            // pixels left of the stage, y 147, in state 0.
            if (item.CheckItemKouka(27))
            {
                Vector<Human> residents = new Vector<Human>();
                int ra = AppData.Random4battle(apdat_.residents_.Size());
                for (int ri = 0; ri < apdat_.residents_.Size(); ri++)
                {
                    int ixi = (ri + ra) % apdat_.residents_.Size();
                    Human r = apdat_.residents_.ElementAt(ixi);
                    if (apdat_.GetBattleResidentIndex(r) != -1)
                    {
                        continue;
                    }
                    if (!(item.element_ == -1 || item.element_ == r.GetElement()))
                    {
                        continue;
                    }
                    if (residents.Size() < 8)
                    {
                        residents.AddElement(r);
                    }
                    else
                    {
                        for (int ii = 0; ii < residents.Size(); ii++)
                        {
                            Human p = residents.ElementAt(ii);
                            if (r.GetLevel() > p.GetLevel())
                            {
                                residents.RemoveElementAt(ii);
                                residents.AddElement(r);
                                break;
                            }
                        }
                    }
                }
                if (residents.Size() > 0)
                {
                    ra = AppData.Random4battle(residents.Size());
                    Human res = residents.ElementAt(ra);
                    Human bunshin = res.AddStageItemBunshin(item, true);
                    bunshin.x_ = GetStageLeft() - 60;
                    bunshin.y_ = 147;
                    int[] indexes = GetCellLocation(GetStageLeft() - 60, 147);
                    bunshin.ChangeState(0);
                }
                else
                {
                    // With nobody available, a script-driven use continues and shows a fixed popup
                    // message, while a direct use returns false before any later effect block
                    // runs.
                    if (script)
                    {
                        popupMessage = "没人来…";
                    }
                    else
                    {
                        return false;
                    }
                }
            }

            // Starting at a random offset, takes the first friend entry with friend data whose
            // friendId_ matches no battle human's friend data, and brings in its
            // AddStageItemBunshin result at the same entry point as kouka 27.
            if (item.CheckItemKouka(28))
            {
                Human target_human = null;
                Vector friends = apdat_.GetResidentFriendList();
                if (friends.Size() > 0)
                {
                    int ra = AppData.Random4battle(friends.Size());
                    for (int ri = 0; ri < friends.Size(); ri++)
                    {
                        int ixi = (ri + ra) % friends.Size();
                        Human r = (Human)friends.ElementAt(ixi);
                        if (r.friend_ == null)
                        {
                            continue;
                        }
                        //出番チェック
                        bool notInBattle = true;
                        for (int i = 0; i < apdat_.battleHumans_.Size(); i++)
                        {
                            Human res = apdat_.battleHumans_.ElementAt(i);
                            if (res.friend_ == null)
                            {
                                continue;
                            }
                            if (r.friend_.friendId_.CompareTo(res.friend_.friendId_) == 0)
                            {
                                notInBattle = false;
                                break;
                            }
                        }
                        if (notInBattle == false)
                        {
                            continue;
                        }
                        target_human = r;
                        break;
                    }
                }

                if (target_human != null)
                {
                    Human bunshin = target_human.AddStageItemBunshin(item, true);
                    bunshin.x_ = GetStageLeft() - 60;
                    bunshin.y_ = 147;
                    int[] indexes = GetCellLocation(GetStageLeft() - 60, 147);
                    bunshin.ChangeState(0);
                }
                else
                {
                    if (script)
                    {
                        popupMessage = "没人来…";
                    }
                    else
                    {
                        return false;
                    }
                }
            }

            // Kouka 20 and 23. Each target plays the item animations, then hidden or dead targets
            // are skipped. The target resists when a Random4battle(100) roll plus its
            // GetNouryokuValue (10 for kouka 20, 9 for kouka 23) exceeds value. Example: value 60,
            // roll 30, ability 20 gives 50, which does not exceed 60, so the effect lands.
            if (item.CheckItemKouka(20) || item.CheckItemKouka(23))
            {
                int value = item.value_;
                int frame = item.frame_;
                int count = item.count_;
                if (skill != null)
                {
                    value = skill.GetValue();
                    frame = skill.GetFrame();
                    count = skill.GetCount();
                }
                for (int i = 0; i < targets.Size(); i++)
                {
                    Human act = targets.ElementAt(i);

                    if (item.seb_.Length > 0)
                    {
                        for (int j = 0; j < item.seb_.Length; j++)
                        {
                            if (item.seb_[j] == -1)
                            {
                                continue;
                            }
                            act.AddEffectGameAnimation(item.seb_[j], 0, 0, 0, -1, 100);
                        }
                    }
                    if (!act.Visible() || act.GetHp() <= 0)
                    {
                        continue;
                    }
                    int shototsu = AppData.Random4battle(100, act);
                    int nouryoku = 0;
                    if (item.CheckItemKouka(20))
                    {
                        nouryoku = act.GetNouryokuValue(10);
                    }
                    if (item.CheckItemKouka(23))
                    {
                        nouryoku = act.GetNouryokuValue(9);
                    }
                    // When the user has a stageEnemyIndex_ whose mapEnemyData_ entry carries flag
                    // 4 or 2, the resistance grows with map level, and the parity of that index
                    // picks the larger or smaller bonus. Example: map level 30, flag 2, odd index,
                    // kouka 20 adds 30 / 2 + 30 = 45.
                    if (human.stageEnemyIndex_ != -1)
                    {
                        if (apdat_.mapEnemyData_[human.stageEnemyIndex_].Check(4))
                        {
                            if (item.CheckItemKouka(20))
                            {
                                if (human.stageEnemyIndex_ % 2 == 0)
                                {
                                    nouryoku += mapData_.level_ / 3;
                                }
                                else
                                {
                                    nouryoku += mapData_.level_ / 4;
                                }
                            }
                            if (item.CheckItemKouka(23))
                            {
                                if (human.stageEnemyIndex_ % 2 == 1)
                                {
                                    nouryoku += mapData_.level_ / 3;
                                }
                                else
                                {
                                    nouryoku += mapData_.level_ / 4;
                                }
                            }
                        }
                        else if (apdat_.mapEnemyData_[human.stageEnemyIndex_].Check(2))
                        {
                            if (item.CheckItemKouka(20))
                            {
                                if (human.stageEnemyIndex_ % 2 == 1)
                                {
                                    nouryoku += mapData_.level_ / 2 + 30;
                                }
                                else
                                {
                                    nouryoku += mapData_.level_ / 2 + 15;
                                }
                            }
                            if (item.CheckItemKouka(23))
                            {
                                if (human.stageEnemyIndex_ % 2 == 0)
                                {
                                    nouryoku += mapData_.level_ / 2 + 30;
                                }
                                else
                                {
                                    nouryoku += mapData_.level_ / 2 + 15;
                                }
                            }
                        }
                    }

                    // Targets in a skill, or any target during combo fever, also only show the
                    // guard effect.
                    if (shototsu + nouryoku > value)
                    {
                        act.AddEffectGuard();
                    }
                    else if (act.IsSkill() || comboFever_)
                    {
                        act.AddEffectGuard();
                    }
                    else
                    {
                        // A landing effect clears the target's script and switches it to state 11
                        // for kouka 20 or state 9 for kouka 23. If the target already carries that
                        // status, its frame is reset to the new frame and count is added to its
                        // count instead of adding a second item, and -1 keeps the old value. A
                        // resident hit also fires event 56 the first time.
                        int jyoutaiType = -1;
                        if (!act.IsSkill())
                        {
                            act.ClearScript();
                            if (item.CheckItemKouka(20))
                            {
                                act.ChangeState(11);
                                jyoutaiType = 20;
                            }
                            else if (item.CheckItemKouka(23))
                            {
                                act.ChangeState(9);
                                jyoutaiType = 23;
                            }
                        }
                        if (act.ExistStageItem(jyoutaiType))
                        {
                            if (item.CheckItemKouka(20))
                            {
                                int[] jyoutaiItem = act.GetStageItem(jyoutaiType);
                                if (frame != -1)
                                {
                                    jyoutaiItem[2] = frame;
                                }
                                if (count != -1)
                                {
                                    jyoutaiItem[3] += count;
                                }
                            }
                            else
                            {
                                int[] jyoutaiItem = act.GetStageItem(jyoutaiType);
                                if (frame != -1)
                                {
                                    jyoutaiItem[2] = frame;
                                }
                                if (count != -1)
                                {
                                    jyoutaiItem[3] += count;
                                }
                            }
                        }
                        else
                        {

                            act.AddStageItem(item, value, frame, count, true);

                        }
                        if (act.type_ == Human.TYPE_RESIDENT)
                        {
                            if (!apdat_.CheckAlreadyEvent(56))
                            {
                                apdat_.ExecEvent(56, null, null);
                            }
                        }
                    }
                }
            }

            // Fixed damage equal to value. With item animations, the hit is queued to land 6
            // frames before the longest animation ends, so a longest animation of 30 frames gives
            // a wait of 24; without animations it is applied immediately. A wait at or below 0
            // fires on the next queue step.
            if (item.CheckItemKouka(9))
            {
                for (int i = 0; i < targets.Size(); i++)
                {
                    Human act = targets.ElementAt(i);
                    act.ClearScript();
                    int attackMotionLength = 0;
                    if (item.seb_.Length > 0)
                    {
                        for (int j = 0; j < item.seb_.Length; j++)
                        {
                            if (item.seb_[j] == -1)
                            {
                                continue;
                            }
                            act.AddEffectGameAnimation(item.seb_[j], 0, 0, 0, -1, 100);
                            int maxFrame = apdat_.resGame_.seb[item.seb_[j]].GetMaxFrame();
                            if (maxFrame > attackMotionLength)
                            {
                                attackMotionLength = maxFrame;
                            }
                        }
                    }
                    int frame = 0;
                    int value = item.value_;
                    if (skill != null)
                    {
                        value = skill.GetValue();
                    }
                    int damage = value;
                    if (attackMotionLength == 0)
                    {
                        act.Damage(human, damage, false, false, -1, -1);
                    }
                    else
                    {
                        AddCommandDamage(frame + attackMotionLength - 6, human.id_, act.id_, damage, skill == null ? -1 : skill.attackId_);
                    }
                }
            }

            // Attack built from the user's power, or chiryoku when the skill's damage type is 1,
            // scaled by value percent: power 200 with value 150 gives 300. The element is the
            // item's when set, otherwise the user's. Each loop advances the DAMAGE_POS cursor, and
            // each target's animation is delayed loopI * 5 + i * 5 frames.
            if (item.CheckItemKouka(10))
            {
                int power = human.GetPower();
                if (skill != null)
                {
                    if (skill.GetAttackMotionData().damageType_ == 1)
                    {
                        power = human.GetChiryoku();
                    }
                }
                int value = item.value_;
                if (skill != null)
                {
                    value = skill.GetValue();
                }
                power = power * value / 100;
                int element = human.GetElement();
                if (item.element_ != -1)
                {
                    element = item.element_;
                }
                int loopNum = 1;
                if (skill != null && skill.GetAttackMotionData().loopNum_ > 1)
                {
                    loopNum = skill.GetAttackMotionData().loopNum_;
                }
                for (int loopI = 0; loopI < loopNum; loopI++)
                {
                    _damagePosIndex = (_damagePosIndex + 1) % DAMAGE_POS.Length;
                    for (var i = 0; i < targets.Size(); i++)
                    {
                        Human target2 = targets.ElementAt(i);
                        if (target2.x_ - STEP_X < GetStageLeft() || viewX_ + STEP_X > GetStageRight())
                        {
                            continue;
                        }
                        target2.ClearScript();
                        int waitPerOne = 5;
                        int frame = loopI * waitPerOne + i * waitPerOne;
                        if (item.seb_.Length > 0)
                        {
                            for (int j = 0; j < item.seb_.Length; j++)
                            {
                                if (item.seb_[j] == -1)
                                {
                                    continue;
                                }
                                target2.AddEffectGameAnimation(item.seb_[j],
                                        DAMAGE_POS[_damagePosIndex][0], DAMAGE_POS[_damagePosIndex][1],
                                        frame, -1, 100);
                            }
                        }
                        int damagePower = power;
                        int damage = CalcDamage(human, target2, damagePower, target2.GetDefence(),
                                element, target2.GetElement(), false, human.IsHighTension());
                        // Each hit is queued with a 5-frame wait; only the queue head counts down
                        // and the next head starts counting in the frame the previous one fires,
                        // so consecutive hits land 4 frames apart.
                        AddCommandDamage(waitPerOne, human.id_, target2.id_, damage, skill == null ? -1 : skill.attackId_);
                    }
                }
                apdat_.PlaySe(32);
            }

            if (item.CheckItemKouka(11)
                    || item.CheckItemKouka(13)
                    || item.CheckItemKouka(12)
                    || item.CheckItemKouka(18)
                    || item.CheckItemKouka(14)
                    || item.CheckItemKouka(15)
                    || item.CheckItemKouka(16)
                    || item.CheckItemKouka(19)
                    || item.CheckItemKouka(0)
                    || item.CheckItemKouka(1)
                    || item.CheckItemKouka(8)
                    || item.CheckItemKouka(21)
                    )
            {
                // Each target receives the item as a stage item with the resolved value, frame and
                // count, and plays the item animations.
                int value = item.value_;
                int frame = item.frame_;
                int count = item.count_;
                if (skill != null)
                {
                    value = skill.GetValue();
                    frame = skill.GetFrame();
                    count = skill.GetCount();
                }
                for (int i = 0; i < targets.Size(); i++)
                {
                    Human act = targets.ElementAt(i);
                    act.AddStageItem(item, value, frame, count, true);

                    if (item.seb_.Length > 0)
                    {
                        for (int j = 0; j < item.seb_.Length; j++)
                        {
                            if (item.seb_[j] == -1)
                            {
                                continue;
                            }
                            act.AddEffectGameAnimation(item.seb_[j], 0, 0, 0, -1, 100);
                        }
                    }
                }
            }

            //弱体解除
            if (item.CheckItemKouka(24))
            {
                // Removes kouka 23 and 20 stage items from targets on the user's side that are
                // visible, alive and, for enemies, on the current stage.
                for (int i = 0; i < targets.Size(); i++)
                {
                    Human act = targets.ElementAt(i);
                    if (act.type_ != human.type_)
                    {
                        continue;
                    }
                    if (!act.Visible() || act.GetHp() <= 0)
                    {
                        continue;
                    }
                    if (act.type_ == Human.TYPE_ENEMY && apdat_.stageMap_.stageIndex_ != act.stageIndex_)
                    {
                        continue;
                    }
                    if (item.seb_.Length > 0)
                    {
                        for (int j = 0; j < item.seb_.Length; j++)
                        {
                            if (item.seb_[j] == -1)
                            {
                                continue;
                            }
                            act.AddEffectGameAnimation(item.seb_[j], 0, 0, 0, -1, 100);
                        }
                    }
                    act.RemoveStageItemByItemKouka(23);
                    act.RemoveStageItemByItemKouka(20);
                }
                apdat_.PlaySe(30);
            }

            //HP回復
            if (item.CheckItemKouka(4) || item.CheckItemKouka(2))
            {
                // Starts the bar animation on the user's side first. Enemy-side targets on the
                // current stage get value HP, or for kouka 2 value percent of their own max.
                // Resident targets only play the animations; the resident pool instead gets value,
                // or value percent of the user's max HP with a minimum of 1. Example: user max 400
                // and value 25 add 100.
                if (human.type_ == Human.TYPE_RESIDENT)
                {
                    residentHpFrame_ = EFFECT_HP_FRAME_MAX;
                    residentOldHp_ = GetStageResidentsTotalHP();
                }
                else
                {
                    enemyHpFrame_ = EFFECT_HP_FRAME_MAX;
                    enemyOldHp_ = GetStageEnemiesTotalHP(stageIndex_);
                }
                int value = item.value_;
                if (skill != null)
                {
                    value = skill.GetValue();
                }
                if (overwrite_value != -1)
                {
                    value = overwrite_value;
                }
                int affectHuman = 0;
                for (int i = 0; i < targets.Size(); i++)
                {
                    Human act = targets.ElementAt(i);
                    if (act.type_ != human.type_)
                    {
                        continue;
                    }
                    if (!act.Visible() || act.GetHp() <= 0)
                    {
                        continue;
                    }
                    if (act.type_ == Human.TYPE_ENEMY && apdat_.stageMap_.stageIndex_ != act.stageIndex_)
                    {
                        continue;
                    }
                    if (item.seb_.Length > 0)
                    {
                        for (int j = 0; j < item.seb_.Length; j++)
                        {
                            if (item.seb_[j] == -1)
                            {
                                continue;
                            }
                            act.AddEffectGameAnimation(item.seb_[j], 0, 0, 0, -1, 100);
                        }
                    }
                    if (act.type_ == Human.TYPE_RESIDENT)
                    {
                        continue;
                    }
                    int val = value;
                    if (item.CheckItemKouka(2))
                    {
                        val = act.GetHpMax() * value / 100;
                    }
                    act.AddHp(val);
                    affectHuman += act.GetHp() - act.oldHp_;
                }
                if (human == null || human.type_ == Human.TYPE_RESIDENT)
                {
                    int val = value;
                    if (item.CheckItemKouka(2))
                    {
                        val = human.GetHpMax() * value / 100;
                        if (val < 1)
                        {
                            val = 1;
                        }
                    }
                    AddStageResidentsTotalHP(val);
                    if (overwrite_value != -1)
                    {
                        // With overwrite_value the added amount is also shown as a number effect
                        // on the stage screen.
                        apdat_.AddEffectNumPlusMinus(apdat_.frmStage_.effect_, val, 25, GameView.GetInstance().GetGameWidth() / 2 - 20, 2, 4, 10);
                    }
                }
                apdat_.PlaySe(30);
            }
            //MP回復
            if (item.CheckItemKouka(5) || item.CheckItemKouka(3))
            {
                // MP goes only to the pool: value, or for kouka 3 value percent of the user's max
                // MP with a minimum of 1; animations play on resident targets only.
                int value = item.value_;
                if (skill != null)
                {
                    value = skill.GetValue();
                }
                if (overwrite_value != -1)
                {
                    value = overwrite_value;
                }
                for (int i = 0; i < targets.Size(); i++)
                {
                    Human act = targets.ElementAt(i);
                    if (act.type_ == Human.TYPE_RESIDENT)
                    {
                        if (item.seb_.Length > 0)
                        {
                            for (int j = 0; j < item.seb_.Length; j++)
                            {
                                if (item.seb_[j] == -1)
                                {
                                    continue;
                                }
                                act.AddEffectGameAnimation(item.seb_[j], 0, 0, 0, -1, 100);
                            }
                        }
                    }
                }
                int val = value;
                if (item.CheckItemKouka(3))
                {
                    val = human.GetMpMax() * value / 100;
                    if (val < 1)
                    {
                        val = 1;
                    }
                }
                AddStageResidentsTotalMP(val);
                if (overwrite_value != -1)
                {
                    apdat_.AddEffectNumPlusMinus(apdat_.frmStage_.effect_, val, 25, 81 + AppData.GetFig(val) * 6, 28, 1, 10);
                }
                apdat_.PlaySe(30);
            }

            //Combo
            if (item.CheckItemKouka(26))
            {
                // Combo gauge in save slot 28, level in slot 57 capped at 5. The gain is value
                // percent of the current cap, at least 1; reaching the cap raises the level and
                // slot 57, and below level 5 the overflow carries into the new gauge. Example:
                // level 0, gauge 180, value 20: gain 40, gauge clamps at 200, level becomes 1 and
                // the gauge becomes 180 + 40 - 200 = 20 of 240. Reaching 360 at level 4 moves to
                // level 5 with the gauge at 360.
                int value = item.value_;
                if (skill != null)
                {
                    value = skill.GetValue();
                }
                if (overwrite_value != -1)
                {
                    value = overwrite_value;
                }
                for (int i = 0; i < targets.Size(); i++)
                {
                    Human act = targets.ElementAt(i);
                    if (act.type_ == Human.TYPE_RESIDENT)
                    {
                        if (item.seb_.Length > 0)
                        {
                            for (int j = 0; j < item.seb_.Length; j++)
                            {
                                if (item.seb_[j] == -1)
                                {
                                    continue;
                                }
                                act.AddEffectGameAnimation(item.seb_[j], 0, 0, 0, -1, 100);
                            }
                        }
                    }
                }
                int comboLev = (int)apdat_.save_.ints[57];
                if (comboLev >= COMBO_LEVEL_MAX)
                {
                    comboLev = COMBO_LEVEL_MAX;
                }
                int val = value;
                if (item.CheckItemKouka(26))
                {
                    val = COMBO_MAX[comboLev] * value / 100;
                    if (val < 1)
                    {
                        val = 1;
                    }
                }
                int oldCombo = (int)apdat_.save_.ints[28];
                apdat_.save_.ints[28] = (SecureInt)AppData.ClampMax((int)apdat_.save_.ints[28] + val, COMBO_MAX[comboLev]);
                if ((int)apdat_.save_.ints[28] >= COMBO_MAX[comboLev])
                {
                    comboLev++;
                    apdat_.save_.ints[57]++;
                    if (comboLev < COMBO_LEVEL_MAX)
                    {
                        int over = oldCombo + val - COMBO_MAX[comboLev - 1];
                        apdat_.save_.ints[28] = (SecureInt)AppData.ClampMax(over, COMBO_MAX[comboLev]);
                    }
                }
                apdat_.AddEffectComAnimation(apdat_.effect_, 59, 40, 52, 0);
                apdat_.PlaySe(30);
            }

            // Unless hidden, a popup needs item text or a message set by a kouka 27 or 28 failure,
            // which takes precedence. Flag 32 points it at the target ids sorted by body size
            // descending, flag 64 at the item element, and otherwise it gets kind 0 with no
            // targets.
            if (!hide_popup)
            {
                if (java.lang.StringEx.Length(item.popup_) > 0 || popupMessage != null)
                {
                    int[] popipToTargets = null;
                    int toType = 0;
                    if (item.Check(32))
                    {
                        toType = 2;
                        popipToTargets = new int[targets.Size()];
                        Vector<Human> targetsSortByBodysizeDesc = apdat_.SortBodySizeDesc(targets);

                        for (var i = 0; i < targetsSortByBodysizeDesc.Size(); i++)
                        {
                            Human target3 = targetsSortByBodysizeDesc.ElementAt(i);
                            popipToTargets[i] = target3.id_;
                        }
                    }
                    else if (item.Check(64))
                    {
                        toType = 3;
                        popipToTargets = new int[] { item.element_ };
                    }
                    apdat_.frmStage_.AddPopup(toType, 56, popupMessage != null ? popupMessage : item.popup_, popipToTargets, apdat_.frmStage_.GetPopupNullLine(), 0);
                }
            }
            return true;
        }

        public Vector<Human> GetWeekElementBonusHumans(StageItemData item,
                Human human, Human target)
        {
            Vector<Human> targets = new Vector<Human>();
            if (item.CheckItemKouka(10))
            {
                if (item.element_ == -1)
                {
                    return targets;
                }
                int element = human.GetElement();
                if (item.element_ != -1)
                {
                    element = item.element_;
                }
                if (item.Check(2))
                {
                    for (int i = 0; i < apdat_.battleHumans_.Size(); i++)
                    {
                        Human act = apdat_.battleHumans_.ElementAt(i);
                        if (act.type_ == human.type_)
                        {
                            continue;
                        }
                        if (!act.Visible() || act.GetHp() <= 0)
                        {
                            continue;
                        }
                        if (act.type_ == Human.TYPE_ENEMY && apdat_.stageMap_.stageIndex_ != act.stageIndex_)
                        {
                            continue;
                        }
                    }
                }
            }
            return targets;
        }

        /// <summary>
        /// Cleared only on the last stage with every enemy of that stage at 0 HP or below.
        /// </summary>
        public bool IsClearMap()
        {
            if (!IsLastStage())
            {
                return false;
            }
            return IsStageWin(stageIndex_);
        }

        /// <summary>
        /// Removes every stage enemy from AppData and, for each one at 0 HP or below, increments
        /// save counters 76, 49 and 71 and the per-element counters at 53 + element and 72 +
        /// element, each clamped at int.MaxValue. If combo fever is on, the combo gauge in slot 28
        /// is reset to 0.
        /// </summary>
        public void Dispose()
        {
            for (int i = 0; i < stageEnemies_.Size(); i++)
            {
                Vector<Human> humans = stageEnemies_.ElementAt(i);
                for (int j = 0; j < humans.Size(); j++)
                {
                    Human human = humans.ElementAt(j);
                    apdat_.RemoveHuman(human);
                    if (human.GetHp() <= 0)
                    {
                        apdat_.save_.ints[76] = (SecureInt)AppData.ClampMax((int)apdat_.save_.ints[76] + 1, int.MaxValue);
                        apdat_.save_.ints[49] = (SecureInt)AppData.ClampMax((int)apdat_.save_.ints[49] + 1, int.MaxValue);
                        apdat_.save_.ints[53 + human.GetElement()] = (SecureInt)AppData.ClampMax((int)apdat_.save_.ints[53 + human.GetElement()] + 1, int.MaxValue);
                        apdat_.save_.ints[71] = (SecureInt)AppData.ClampMax((int)apdat_.save_.ints[71] + 1, int.MaxValue);
                        apdat_.save_.ints[72 + human.GetElement()] = (SecureInt)AppData.ClampMax((int)apdat_.save_.ints[72 + human.GetElement()] + 1, int.MaxValue);
                    }
                }
            }
            if (comboFever_)
            {
                apdat_.save_.ints[28] = (SecureInt)0;
            }
        }

        /// <summary>
        /// A human already listed has its damage added and its age reset to 0. Otherwise, with four
        /// or more rows, every row but the newest three is aged to at least 15 so it starts sliding
        /// out, and a new row {id, damage, element, 0} is appended. Example: rows A, B, C, D and a
        /// new E: A is raised to age 15 if younger, then E becomes the fifth row.
        /// </summary>
        public void AddDamageHistoryResident(Human h, int damage, int element)
        {
            for (int i = 0; i < damageHistoryResident_.Size(); i++)
            {
                int[] history = damageHistoryResident_.ElementAt(i);
                if (history[0] == h.id_)
                {
                    history[3] = 0;
                    history[1] += damage;
                    return;
                }
            }
            if (damageHistoryResident_.Size() >= 4)
            {
                for (int i = 0; i < damageHistoryResident_.Size() && i < damageHistoryResident_.Size() - 3; i++)
                {
                    int[] v = damageHistoryResident_.ElementAt(i);
                    if (v[3] < 15)
                    {
                        v[3] = 15;
                    }
                }
            }
            damageHistoryResident_.AddElement(new int[] { h.id_, damage, element, 0 });
        }

        /// <summary>
        /// Same rules as the resident rows, applied to damageHistoryEnemy_.
        /// </summary>
        public void AddDamageHistoryEnemy(Human h, int damage, int element)
        {
            for (int i = 0; i < damageHistoryEnemy_.Size(); i++)
            {
                int[] history = damageHistoryEnemy_.ElementAt(i);
                if (history[0] == h.id_)
                {
                    history[3] = 0;
                    history[1] += damage;
                    return;
                }
            }
            if (damageHistoryEnemy_.Size() >= 4)
            {
                for (int i = 0; i < damageHistoryEnemy_.Size() && i < damageHistoryEnemy_.Size() - 3; i++)
                {
                    int[] v = damageHistoryEnemy_.ElementAt(i);
                    if (v[3] < 15)
                    {
                        v[3] = 15;
                    }
                }
            }
            damageHistoryEnemy_.AddElement(new int[] { h.id_, damage, element, 0 });
        }

        /// <summary>
        /// Draws up to four 50-by-12 rows downward from (x, y). Once the first row's age reaches 15
        /// the stack slides up (age - 15) * (12 / 5) pixels with integer division, so age 18 shifts
        /// it 6 pixels, clipped to the area from y down. Rows whose human no longer exists are
        /// skipped without taking space.
        /// </summary>
        public void DrawDamageHistory(Graphics g, int x, int y, Vector<int[]> v)
        {
            int dx = x;
            int dy = y;
            int w = 50;
            int h = 12;
            int max = 4;
            for (int i = 0; i < v.Size() && i < max; i++)
            {
                int[] history = v.ElementAt(i);
                Human h2 = apdat_.GetHuman(history[0]);
                int damage = history[1];
                int element = history[2];
                if (h2 == null)
                {
                    continue;
                }
                if (i == 0)
                {
                    if (history[3] >= 15)
                    {
                        dy -= (history[3] - 15) * (h / 5);
                        g.ClipRect(0, y, GameView.GetInstance().GetGameWidth(), h * (max + 1), true);
                    }
                }
                g.SetRenderMode(1, 128, 127);
                AppData.FillRect(g, dx, dy, w, h, AppData.COLOR_DARK_GRAY);
                g.SetRenderMode(0, 255, 0);
                Character c = h2.GetCharacter();
                c.DrawBustup(g, dx + 10, dy + h);
                // The number image set is 14 + element, drawn at the row's right edge.
                apdat_.DrawNumImage(g, 14 + element, string.Empty, damage, string.Empty, dx + w - 1, dy, 0, 4);
                if (i == 0)
                {
                    if (history[3] >= 15)
                    {
                        g.PopClip();
                    }
                }
                dy += h;
            }
        }

        public Vector<Human> GetVisibleEnemy()
        {
            return GetVisibleEnemy(stageIndex_);
        }

        /// <summary>
        /// Enemies of the stage inside that stage's 240-by-171 rectangle that are also visible and
        /// alive.
        /// </summary>
        public Vector<Human> GetVisibleEnemy(int stageIndex)
        {
            Vector<Human> enemies = new Vector<Human>();
            Vector<Human> stage = stageEnemies_.ElementAt(stageIndex);
            int x = stageIndex * 240;
            for (int i = 0; i < stage.Size(); i++)
            {
                Human human = stage.ElementAt(i);
                if (!KairoMath.CheckHitPointRect(human.x_, human.y_, x, 0, 240, 171))
                {
                    continue;
                }
                if (human.Visible() && human.GetHp() > 0)
                {
                    enemies.AddElement(human);
                }
            }
            return enemies;
        }

        /// <summary>
        /// True when any battle human carries FLAG_LAST_ENEMY, regardless of its HP.
        /// </summary>
        public bool IsLastEnemyDied()
        {
            bool found = false;
            for (int i = 0; i < apdat_.battleHumans_.Size(); i++)
            {
                Human human = apdat_.battleHumans_.ElementAt(i);
                if (BitUtil.Check(human.flag_, Human.FLAG_LAST_ENEMY))
                {
                    found = true;
                }
            }
            return found;
        }

        /// <summary>
        /// Runs the A* search from (xi1, yi1) to (xi2, yi2), or a full cost flood when xi2 is -1.
        /// With force and a goal, if neither the goal nor any in-grid neighbor of it got a finite
        /// cost, the search is repeated with c3Type_ set to C3TYPE_FORCE. The finally block
        /// restores c3Type_, c3xi_, c3yi_ and c3PriorityIndoor_ on every exit, so they apply to one
        /// call only. The result is the shared routeMap_ buffer.
        /// </summary>
        public int[][][] GetRouteMap(int xi1, int yi1, int xi2, int yi2,
                                     int priorityDir, bool force, int excludeHumanType, bool light_check)
        {
            try
            {
                int[][][] route = _getRouteMap(xi1, yi1, xi2, yi2, priorityDir, excludeHumanType, light_check);
                if (force && xi2 != -1 && yi2 != -1)
                {
                    var next = GetNearNeighborNode(route, xi2, yi2);
                    if (next == null)
                    {
                        c3Type_ = C3TYPE_FORCE;
                        route = _getRouteMap(xi1, yi1, xi2, yi2, priorityDir, excludeHumanType, light_check);
                    }
                }
                return route;
            }
            finally
            {
                c3Type_ = C3TYPE_DEFAULT;
                c3xi_ = -1;
                c3yi_ = -1;
                c3PriorityIndoor_ = false;
            }
        }

        /// <summary>
        /// A* over the grid: every node is reset, the start gets cost 0, and a queue ordered by
        /// NODE_HCOST, the cost plus 10 times the Manhattan distance to the goal, is kept in the
        /// routeQueue_ ring. Moves come from AppData.DIRECT_R, or DIRECT_D when the goal lies left
        /// of the start. It returns as soon as the goal is popped or when the frontier empties; the
        /// path is read by following NODE_FROM_X and NODE_FROM_Y back from the goal.
        /// </summary>
        private int[][][] _getRouteMap(int xi1, int yi1, int xi2, int yi2, int priorityDir, int excludeHumanType, bool light_check)
        {
            int width = GetWidthNum();
            int height = GetHeightNum();
            if (routeMap_ == null)
            {
                routeMap_ = JTool.MakeArray<int[][][]>(new int[] { height, width, 8 });
            }
            for (int i = 0; i < height; i++)
            {
                for (int j = 0; j < width; j++)
                {
                    int[] node = routeMap_[i][j];
                    node[NODE_COST] = int.MaxValue;
                    node[NODE_HCOST] = int.MaxValue;
                    node[NODE_X] = j;
                    node[NODE_Y] = i;
                    node[NODE_FROM_X] = -1;
                    node[NODE_FROM_Y] = -1;
                    node[NODE_FIX] = 0;
                    node[NODE_QUEUE] = 0;
                }
            }
            routeMap_[yi1][xi1][NODE_COST] = 0;
            routeMap_[yi1][xi1][NODE_HCOST] = 0;

            routeQueueIndex_ = 0;
            routeQueue_[routeQueueIndex_] = routeMap_[yi1][xi1];
            routeQueueSize_ = 1;
            int[] range = { 0, 0, width - 1, height - 1 };
            int excludeConcentration = 0;
            if (excludeHumanType != -1)
            {
                excludeConcentration = 1 << excludeHumanType;
            }
            int[][] dirOffsets = AppData.DIRECT_R;
            if (xi2 < xi1)
            {
                dirOffsets = AppData.DIRECT_D;
            }
            while (routeQueueSize_ > 0)
            {
                int[] node = routeQueue_[routeQueueIndex_];
                routeQueueIndex_ = (routeQueueIndex_ + 1) % routeQueue_.Length;
                routeQueueSize_--;
                node[NODE_QUEUE] = 0;
                node[NODE_FIX] = 1;
                // The head has the lowest priority, so an unreached head means nothing cheaper
                // remains and the search stops.
                if (node[NODE_COST] == int.MaxValue)
                {
                    break;
                }
                if (xi2 == node[NODE_X] && yi2 == node[NODE_Y])
                {
                    return routeMap_;
                }
                for (int j = 0; j < dirOffsets.Length; j++)
                {
                    int x = node[NODE_X] + dirOffsets[j][0];
                    int y = node[NODE_Y] + dirOffsets[j][1];
                    if (x < range[0] || range[2] < x || y < range[1] || range[3] < y)
                    {
                        continue;
                    }
                    int cost = ONE_STEP_COST;
                    int xr = xi1 - x;
                    int yr = yi1 - y;
                    if (excludeHumanType != -1)
                    {
                        // A cell holding the excluded human type is blocked when its x differs
                        // from the start's by exactly 1 or its y does.
                        if ((xr == -1 || xr == 1 || yr == 1 || yr == -1)
                            && BitUtil.Check(onHumans_[y][x], excludeConcentration))
                        {
                            cost = int.MaxValue;
                        }
                    }
                    // Without light_check, cells flagged ONHUMAN_DONT_NORMAL block movement,
                    // except the start and the goal.
                    if (!light_check)
                    {
                        if (x != xi2 || y != yi2)
                        {
                            if (x != xi1 || y != yi1)
                            {
                                if (BitUtil.Check(onHumans_[y][x], ONHUMAN_DONT_NORMAL))
                                {
                                    cost = int.MaxValue;
                                }
                            }
                        }
                    }
                    if (cost == int.MaxValue)
                    {
                        continue;
                    }
                    cost += node[NODE_COST];
                    int h = 0;
                    // With no goal the heuristic stays 0 and the search spreads by cost alone.
                    if (xi2 != -1)
                    {
                        int dx = x - xi2;
                        if (dx < 0)
                        {
                            dx = -dx;
                        }
                        int dy = y - yi2;
                        if (dy < 0)
                        {
                            dy = -dy;
                        }
                        h = (dx + dy) * 10;
                    }
                    int[] nextNode = routeMap_[y][x];
                    // A node is updated when the new cost plus heuristic beats its stored
                    // NODE_HCOST, recording this node as its predecessor.
                    if (cost + h < nextNode[NODE_HCOST])
                    {
                        nextNode[NODE_FROM_X] = node[NODE_X];
                        nextNode[NODE_FROM_Y] = node[NODE_Y];
                        nextNode[NODE_COST] = cost;
                        nextNode[NODE_HCOST] = cost + h;
                        // Insertion from the tail: entries with a larger HCOST shift one slot
                        // right, and the node lands after the last entry whose HCOST is less than
                        // or equal to its own, so equal priorities keep arrival order. Example:
                        // HCOSTs 20, 30, 40 plus a new 30 give 20, 30, 30 (new), 40.
                        if (nextNode[NODE_QUEUE] == 0)
                        {
                            int remains = routeQueueSize_ - 1;
                            for (; 0 <= remains; remains--)
                            {
                                int[] tmpNode =
                                        routeQueue_[(routeQueueIndex_ + remains) % routeQueue_.Length];
                                if (nextNode[NODE_HCOST] >= tmpNode[NODE_HCOST])
                                {
                                    break;
                                }
                                routeQueue_[(routeQueueIndex_ + remains + 1) % routeQueue_.Length] = tmpNode;
                            }
                            routeQueue_[(routeQueueIndex_ + remains + 1) % routeQueue_.Length] = nextNode;
                            routeQueueSize_++;
                            nextNode[NODE_QUEUE] = 1;
                        }
                    }
                }
            }
            return routeMap_;
        }

        public static void PrintRouteNode(int[][][] nodes)
        {
        }
        /// <summary>
        /// 利用者のｘｙから進路マップ上の座標を取得
        /// </summary>
        public int[] GetCellLocation(float x, float y)
        {
            return GetCellLocation((int)x, (int)y);
        }

        /// <summary>
        /// The int overload allocates a new array on every call and stores it here, so a returned
        /// array is not overwritten by later calls and may be kept.
        /// </summary>
        private int[] getCellLocation_tmp = { 0, 0 };

        /// <summary>
        /// Example with viewX_ 0: pixel (90, 141) gives row 1 and column (240 + 90 - 0 - 15) / 30 =
        /// 10.
        /// </summary>
        public int[] GetCellLocation(int x, int y)
        {
            getCellLocation_tmp = new int[2];
            getCellLocation_tmp[0] = GetXi(x, y);
            getCellLocation_tmp[1] = GetYi(x, y);
            return getCellLocation_tmp;
        }

        /// <summary>
        /// Fixed grid of 24 columns by 4 rows; routeMap_ is sized from these on first use.
        /// </summary>
        public int GetWidthNum()
        {
            return 24;
        }

        public int GetHeightNum()
        {
            return 4;
        }

        /// <summary>
        /// Removes the stage offset and the row's shear before dividing by the cell width; integer
        /// division truncates toward zero, so x positions just left of column 0 also give 0.
        /// </summary>
        public int GetXi(float x, float y)
        {
            int yi = GetYi(x, y);
            return (VIEW_OFSX + (int)x - GetStageLeft() - yi * STEP_X) / SIZE_W;
        }

        /// <summary>
        /// (y - 123) is truncated to int and divided by 12 toward zero: y 112 through 134 all give
        /// row 0, 111 gives -1 and 135 gives 1.
        /// </summary>
        public int GetYi(float x, float y)
        {
            return (int)(y - CHARA_WALK_TOP) / SIZE_H;
        }

        /// <summary>
        /// Inverse of GetCellLocation plus an optional pixel offset: x = viewX_ - 240 + xi * 30 +
        /// yi * 15 + 15 and y = 123 + yi * 12 + 6. Example with viewX_ 0: cell (10, 1) gives (90,
        /// 141). Indexes are not bounds-checked, so off-grid cells give off-grid positions.
        /// </summary>
        public int[] GetCellCenter(int xi, int yi, int ofsx, int ofsy)
        {
            int[] r = new int[2];
            r[0] = VIEW_LEFT + GetStageLeft() + xi * SIZE_W + yi * STEP_X
                    + (STEP_X) + ofsx;
            r[1] = CHARA_WALK_TOP + yi * SIZE_H + SIZE_H / 2 + ofsy;
            return r;
        }

        public int[] GetCellCenter(int xi, int yi)
        {
            return GetCellCenter(xi, yi, 0, 0);
        }

        /// <summary>
        /// Returns the predecessor of (x, y) when the map records one; otherwise the in-grid
        /// DIRECT_R neighbor with the lowest NODE_COST, or null when no neighbor was reached.
        /// </summary>
        public int[] GetNearNeighborNode(int[][][] nodeMap, int x, int y)
        {
            return GetNearNeighborNode(nodeMap, x, y, null);
        }
        /// <summary>
        /// With a priority node, the predecessor shortcut is skipped and the priority node is
        /// returned as soon as it is among the neighbors; every scanned neighbor's cost is logged.
        /// </summary>
        public int[] GetNearNeighborNode(int[][][] nodeMap, int x, int y, int[] priority)
        {
            if (nodeMap[y][x][NODE_FROM_Y] != -1 && priority == null)
            {
                return nodeMap[nodeMap[y][x][NODE_FROM_Y]][nodeMap[y][x][NODE_FROM_X]];
            }

            int min = int.MaxValue;
            int[] minNode = null;
            for (int i = 0; i < AppData.DIRECT_R.Length; i++)
            {
                int ox = x + AppData.DIRECT_R[i][0];
                int oy = y + AppData.DIRECT_R[i][1];
                if (oy < 0 || nodeMap.Length <= oy || ox < 0
                        || nodeMap[0].Length <= ox)
                {
                    continue;
                }
                int[] node = nodeMap[oy][ox];
                if (priority != null && node == priority)
                {
                    Log.Info("@@ " + ox + " " + oy + " priority");
                    return priority;
                }
                int cost = node[NODE_COST];
                if (priority != null)
                {
                    Log.Info("@@ " + priority[NODE_X] + " " + priority[NODE_Y]);
                }
                Log.Info("@@ " + ox + " " + oy + " " + cost + " " + min);
                if (cost < min)
                {
                    min = cost;
                    minNode = node;
                }
            }
            return minNode;
        }
        /// <summary>
        /// Same as the previous overload, but equal-cost neighbors are resolved toward the one with
        /// the smaller squared distance to (baseX, baseY); among equally near ones the first found
        /// wins.
        /// </summary>
        public int[] GetNearNeighborNode(int[][][] nodeMap, int x, int y, int[] priority, int baseX, int baseY)
        {
            if (nodeMap[y][x][NODE_FROM_Y] != -1 && priority == null)
            {
                return nodeMap[nodeMap[y][x][NODE_FROM_Y]][nodeMap[y][x][NODE_FROM_X]];
            }

            int min = int.MaxValue;
            int[] minNode = null;
            for (int i = 0; i < AppData.DIRECT_R.Length; i++)
            {
                int ox = x + AppData.DIRECT_R[i][0];
                int oy = y + AppData.DIRECT_R[i][1];
                if (oy < 0 || nodeMap.Length <= oy || ox < 0
                        || nodeMap[0].Length <= ox)
                {
                    continue;
                }
                int[] node = nodeMap[oy][ox];
                if (priority != null && node == priority)
                {
                    return priority;
                }
                int cost = node[NODE_COST];
                if (cost == min && minNode != null)
                {
                    int distance = (baseX - ox) * (baseX - ox) + (baseY - oy) * (baseY - oy);
                    int prevDistance = (baseX - minNode[NODE_X]) * (baseX - minNode[NODE_X]) + (baseY - minNode[NODE_Y]) * (baseY - minNode[NODE_Y]);
                    if (distance < prevDistance)
                    {
                        min = cost;
                        minNode = node;
                    }
                }
                else
                {
                    if (cost < min)
                    {
                        min = cost;
                        minNode = node;
                    }
                }
            }
            return minNode;
        }
        public int[] GetNearNeighborNode(int sx, int sy, int x, int y)
        {
            int min = int.MaxValue;
            int[] r = new int[2];
            bool found = false;
            for (int i = 0; i < AppData.DIRECT_R.Length; i++)
            {
                int ox = x + AppData.DIRECT_R[i][0];
                int oy = y + AppData.DIRECT_R[i][1];
                int dx = x - sx;
                int dy = y - sy;
                int d = dx * dx + dy * dy;
                if (d < min)
                {
                    min = d;
                    r[0] = ox;
                    r[1] = oy;
                    found = true;
                }
            }
            if (!found)
            {
                return null;
            }
            return r;
        }

        /// <summary>
        /// Returns the in-grid neighbors of (x, y) that the last search reached, sorted by
        /// ascending NODE_COST; the bubble sort swaps only on strictly lower cost, so equal costs
        /// keep DIRECT_R order.
        /// </summary>
        public int[][] GetNeighborNodeList(int[][][] nodeMap, int x, int y)
        {
            Vector v = new Vector();
            for (int i = 0; i < AppData.DIRECT_R.Length; i++)
            {
                int ox = x + AppData.DIRECT_R[i][0];
                int oy = y + AppData.DIRECT_R[i][1];
                if (oy < 0 || nodeMap.Length <= oy || ox < 0 || nodeMap[0].Length <= ox)
                {
                    continue;
                }
                int[] node = nodeMap[oy][ox];
                if (node[NODE_COST] < int.MaxValue)
                {
                    v.AddElement(node);
                }
            }
            int[][] nodes = new int[v.Size()][];
            for (int i = 0; i < v.Size(); i++)
            {
                nodes[i] = (int[])v.ElementAt(i);
            }
            for (int i = 0; i < nodes.Length - 1; i++)
            {
                for (int j = nodes.Length - 1; j > i; j--)
                {
                    if (nodes[j][NODE_COST] < nodes[j - 1][NODE_COST])
                    {
                        int[] tmp = nodes[j];
                        nodes[j] = nodes[j - 1];
                        nodes[j - 1] = tmp;
                    }
                }
            }
            return nodes;
        }

        /// <summary>
        /// Flood with no level limit, using the shared routeMap_ buffer.
        /// </summary>
        public int[][][] GetRouteMapDFS(int xi, int yi, bool lotOnly)
        {
            return GetRouteMapDFS(xi, yi, int.MaxValue, null, lotOnly, false);
        }

        /// <summary>
        /// Breadth-first flood from (xi, yi): nodes are reached level by level, get NODE_COST 10
        /// times their step count and point back one step through NODE_FROM_X and NODE_FROM_Y. The
        /// loop stops once step reaches max, so max 3 reaches costs 10 and 20 only. A start outside
        /// the grid returns the freshly reset map with nothing reached. Occupancy is not consulted.
        /// </summary>
        public int[][][] GetRouteMapDFS(int xi, int yi, int max, int[][][] nodeMap, bool lotOnly, bool building)
        {
            int width = GetWidthNum();
            int height = GetHeightNum();
            if (nodeMap == null)
            {
                if (routeMap_ == null)
                {
                    routeMap_ = JTool.MakeArray<int[][][]>(new int[] { height, width, 8 });
                }
                nodeMap = routeMap_;
            }
            for (int i = 0; i < height; i++)
            {
                for (int j = 0; j < width; j++)
                {
                    int[] node = nodeMap[i][j];
                    node[NODE_COST] = int.MaxValue;
                    node[NODE_X] = j;
                    node[NODE_Y] = i;
                    node[NODE_FROM_X] = -1;
                    node[NODE_FROM_Y] = -1;
                    node[NODE_FIX] = 0;
                }
            }
            if (xi < 0 || yi < 0 || xi >= nodeMap[0].Length || yi >= nodeMap.Length)
            {
                return nodeMap;
            }
            // Only NODE_FIX prevents revisits here; NODE_HCOST and NODE_QUEUE keep whatever the
            // last A* search left.
            nodeMap[yi][xi][NODE_COST] = 0;
            nodeMap[yi][xi][NODE_FIX] = 1;
            int step = 1;
            routeQueueIndex_ = 0;
            routeQueue_[routeQueueIndex_] = nodeMap[yi][xi];
            routeQueueSize_ = 1;
            int[] range = { 0, 0, width - 1, height - 1 };
            while (routeQueueSize_ > 0)
            {
                int ta = routeQueueSize_;
                for (int i = 0; i < ta; i++)
                {
                    int[] now = routeQueue_[routeQueueIndex_];
                    routeQueueIndex_ = (routeQueueIndex_ + 1) % routeQueue_.Length;
                    routeQueueSize_--;
                    for (int j = 0; j < AppData.DIRECT_R.Length; j++)
                    {
                        int x = now[NODE_X] + AppData.DIRECT_R[j][0];
                        int y = now[NODE_Y] + AppData.DIRECT_R[j][1];
                        if (x < range[0] || range[2] < x || y < range[1]
                                || range[3] < y)
                        {
                            continue;
                        }
                        int[] node = nodeMap[y][x];
                        if (node[NODE_FIX] == 1)
                        {
                            continue;
                        }
                        node[NODE_FROM_X] = now[NODE_X];
                        node[NODE_FROM_Y] = now[NODE_Y];
                        node[NODE_COST] = step * 10;
                        node[NODE_FIX] = 1;
                        routeQueue_[(routeQueueIndex_ + routeQueueSize_) % routeQueue_.Length] = node;
                        routeQueueSize_++;
                    }
                }
                step++;
                if (step >= max)
                {
                    break;
                }
            }
            return nodeMap;
        }

        /// <summary>
        /// True when the row is on the grid and the cell center lies at least STEP_X inside both
        /// view edges, with one pixel of slack. Example with viewX_ 0 and width 240: centers from
        /// 14 to 226 pass, so cell (8, 0) at x 15 is in and (7, 0) at x -15 is out. The column is
        /// not bounds-checked.
        /// </summary>
        public bool CheckLot(int xi, int yi)
        {
            if (yi < 0 || mapchips_.Length <= yi)
            {
                return false;
            }
            int[] center = GetCellCenter(xi, yi);
            if (center[0] + 1 < viewX_ + STEP_X || center[0] - 1 > viewX_ + viewW_ - STEP_X)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Plain array bounds check, independent of the view.
        /// </summary>
        public bool CheckDataRange(int xi, int yi)
        {
            if (0 <= yi && yi < mapchips_.Length && 0 <= xi && xi < mapchips_[yi].Length)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Stage edges are the view edges, so they span 480 pixels between ToNextStage and
        /// ToNextStageFinal.
        /// </summary>
        public int GetStageLeft()
        {
            return viewX_;
        }

        public int GetStageRight()
        {
            return viewX_ + viewW_;
        }

        public int GetStageWidth()
        {
            return viewW_;
        }

        public void UpdateBallet()
        {
            UpdateBallet(false);
        }

        /// <summary>
        /// With special set, only ballets whose attack motion has balletType_ 4 are updated; a
        /// ballet is removed once its state_ is 2.
        /// </summary>
        public void UpdateBallet(bool special)
        {
            /* backwards for safe removing */
            for (int i_1 = ballets_.Size() - 1; 0 <= i_1; i_1--)
            {
                Ballet ballet = ballets_.ElementAt(i_1);
                AttackMotionData attackMotionData = apdat_.attackMotionData_[ballet.attackId_];
                if (special && attackMotionData.balletType_ != 4)
                {
                    continue;
                }
                ballet.Update();
                if (ballet.state_ == 2)
                {
                    ballets_.RemoveElementAt(i_1);
                }

            }
        }

        public void AddBallet(Ballet ballet)
        {
            ballets_.AddElement(ballet);
        }

        /// <summary>
        /// True while any ballet is in flight, or when the attack order is non-empty and headed by
        /// someone other than this human.
        /// </summary>
        public bool CheckAttackOtherHuman(Human human)
        {
            var result = (0 < ballets_.Size()) || (0 < _chk_attack_humans.Size() && !(_chk_attack_humans.FirstElement() == human));
            return result;
        }

        public int GetElementValueMax(int element)
        {
            return 100;
        }

        /// <summary>
        /// Breadth-first ring expansion: each of range rounds adds the in-lot DIRECT_R neighbors of
        /// the cells added in the previous round, skipping cells already listed. The start cell is
        /// always the first entry, even outside the lot, and range 0 returns only it. The duplicate
        /// check scans the whole list each time.
        /// </summary>
        public Vector<int[]> GetArroundCell(int xi, int yi, int range)
        {
            Vector<int[]> cells = new Vector<int[]>();
            cells.AddElement(new int[] { xi, yi });
            int searchedIndex = 0;
            for (int i = 0; i < range; i++)
            {
                int target = cells.Size();
                for (int j = searchedIndex; j < target; j++)
                {
                    int[] cell = cells.ElementAt(j);
                    for (int k = 0; k < AppData.DIRECT_R.Length; k++)
                    {
                        int ox = cell[0] + AppData.DIRECT_R[k][0];
                        int oy = cell[1] + AppData.DIRECT_R[k][1];
                        if (!CheckLot(ox, oy))
                        {
                            continue;
                        }
                        bool listed = false;
                        for (int l = 0; l < cells.Size(); l++)
                        {
                            int[] cell2 = cells.ElementAt(l);
                            if (cell2[0] == ox && cell2[1] == oy)
                            {
                                listed = true;
                                break;
                            }
                        }
                        if (!listed)
                        {
                            cells.AddElement(new int[] { ox, oy });
                        }
                    }
                }
                searchedIndex = target;
            }
            return cells;
        }

        /// <summary>
        /// Runs the command queue for this frame by processing the head repeatedly: _script returns
        /// false after a command fires and is removed, so the next head runs in the same frame, and
        /// true while the head is still waiting, which ends the frame. Only the head counts down,
        /// so two commands queued together with wait 5 each fire on the 5th and 9th frames.
        /// </summary>
        public void Script()
        {
            while (0 < script_.Size())
            {
                insertScriptIndex_ = 1;
                int[] script = GetFirstScript();
                int scrId = script[0];
                try
                {
                    bool result = _script();
                    if (result)
                    {
                        break;
                    }
                }
                catch (System.Exception e)
                {
                    Log.Info("scrId:" + scrId);
                    Log.Info(e);
                }
                finally
                {
                    insertScriptIndex_ = -1;
                }
            }
        }

        /// <summary>
        /// Decrements the head's wait and, at 0 or below, executes and removes it. A damage command
        /// hits only a target that still exists and is visible, but plays sound effect 25 either
        /// way; a use-item command runs UseItem with the leader as user and script true, so a kouka
        /// 27 or 28 failure shows a popup instead of returning early. An exception is logged and
        /// ends this frame's processing, leaving the command at the head.
        /// </summary>
        public bool _script()
        {
            int[] script = GetFirstScript();
            int scrId = script[0];
            int trace = 0;
            try
            {
                if (scrId == SCR_DAMAGE)
                {
                    script[1]--;
                    if (script[1] <= 0)
                    {
                        Human from = apdat_.GetHuman(script[2]);
                        Human target = apdat_.GetHuman(script[3]);
                        int damage = script[4];
                        int attackId = script[5];
                        if (target != null && target.Visible())
                        {
                            target.Damage(from, damage, false, true, -1, attackId);
                        }
                        apdat_.PlaySe(25);
                        script_.RemoveElementAt(0);
                        return false;
                    }
                }
                else if (scrId == SCR_USE_ITEM)
                {
                    script[1]--;
                    if (script[1] <= 0)
                    {
                        StageItemData item = apdat_.stageItemData_[script[2]];
                        UseItem(item, apdat_.GetLeader(), null, null, false, -1, true);
                        script_.RemoveElementAt(0);
                        return false;
                    }
                }
            }
            catch (System.Exception e)
            {
                Log.Info("Human scrId:" + scrId + "\ttrace:" + trace);

                Log.Info(e);
            }
            finally
            {
                insertScriptIndex_ = -1;
            }
            return true;
        }

        /// <summary>
        /// Empties the queue; when called while a command is running, later inserts go to the
        /// front.
        /// </summary>
        public void ClearScript()
        {
            script_.RemoveAllElements();
            if (insertScriptIndex_ != -1)
            {
                insertScriptIndex_ = 0;
            }
        }

        /// <summary>
        /// Layout {SCR_DAMAGE, wait, from id, to id, damage, attackId}; the ids are resolved
        /// through apdat_.GetHuman when the command fires, so a target that no longer exists then
        /// takes no damage.
        /// </summary>
        public void AddCommandDamage(int wait, int fromHumanId, int toHumanId, int damage, int attackId_)
        {
            AddCommand(new int[] { SCR_DAMAGE, wait, fromHumanId, toHumanId, damage, attackId_ });
        }

        /// <summary>
        /// Layout {SCR_USE_ITEM, wait, index into apdat_.stageItemData_}.
        /// </summary>
        public void AddCommandUseItem(int wait, int itemId)
        {
            AddCommand(new int[] { SCR_USE_ITEM, wait, itemId });
        }

        /// <summary>
        /// Appends, or inserts at insertScriptIndex_ and advances it, so several commands queued by
        /// one running command keep their order behind it.
        /// </summary>
        public void AddCommand(int[] script)
        {
            if (insertScriptIndex_ == -1)
            {
                script_.AddElement(script);
            }
            else
            {
                script_.InsertElementAt(script, insertScriptIndex_);
                insertScriptIndex_++;
            }
        }

        public int[] GetFirstScript()
        {
            if (0 == script_.Size())
            {
                return null;
            }
            return script_.FirstElement();
        }

        /// <summary>
        /// Index of the first queued command with that id, or -1.
        /// </summary>
        public int SearchScript(int id)
        {
            for (int i = 0; i < script_.Size(); i++)
            {
                if (script_.ElementAt(i)[0] == id)
                {
                    return i;
                }
            }
            return -1;
        }

        public Human GetResidentLeader()
        {
            return apdat_.editResidents_[0];
        }

        /// <summary>
        /// A stageIndex of -1 means the current stage; the shared _available_enemy_list is cleared
        /// and refilled with that stage's enemies whose HP is above 0.
        /// </summary>
        public Vector<Human> GetAvailableEnemyList(int stageIndex = -1)
        {
            if (stageIndex == -1)
            {
                stageIndex = stageIndex_;
            }
            _available_enemy_list.RemoveAllElements();
            Vector<Human> humans = stageEnemies_.ElementAt(stageIndex);
            for (int i = 0; i < humans.Size(); i++)
            {
                Human human = humans.ElementAt(i);
                if (human.GetHp() > 0)
                {
                    _available_enemy_list.AddElement(human);
                }
            }
            return _available_enemy_list;
        }

        /// <summary>
        /// Base interval of 30 frames scaled by how much slower this human is than the fastest
        /// visible living battle human, with enemies limited to the current stage: wait = 30 *
        /// fastest speed / own speed. Example: fastest 120 and own 80 give 45, halved to 22 for a
        /// resident in combo fever or a high-tension human. The fastest human itself gets 30.
        /// </summary>
        public int GetAttackInterval(Human human)
        {
            int defaultInterval = 30;
            Human fastest = null;
            for (int i = 0; i < apdat_.battleHumans_.Size(); i++)
            {
                Human act = apdat_.battleHumans_.ElementAt(i);
                if (!act.Visible() || act.GetHp() <= 0)
                {
                    continue;
                }
                if (act.type_ == Human.TYPE_ENEMY && act.stageIndex_ != stageIndex_)
                {
                    continue;
                }
                if (fastest == null)
                {
                    fastest = act;
                }
                else
                {
                    if (act.GetSpeed() > fastest.GetSpeed())
                    {
                        fastest = act;
                    }
                }
            }
            if (fastest == null)
            {
                fastest = human;
            }
            float speed = fastest.GetSpeed() * 100f / human.GetSpeed();
            int wait = (int)(defaultInterval * speed / 100f);
            if (comboFever_ && human.type_ == Human.TYPE_RESIDENT)
            {
                wait = wait / 2;
            }
            else if (human.IsHighTension())
            {
                wait = wait / 2;
            }

            return wait;
        }

        public MapStageData GetMapStageData()
        {
            return stageList_.ElementAt(stageIndex_);
        }

        /// <summary>
        /// Resident attacks deal 0 once the map is cleared. Otherwise a percent ratio starts at
        /// 100: +100 for affinity 0, -50 for affinity 1, and +100 each for a critical, high tension
        /// and a resident attacker in combo fever, plus 50 when the attacker IsZekkoutyou. An
        /// IsZehhutyou attacker has its power halved and an IsZehhutyou defender loses half its
        /// defense; in combo fever a resident defender's defense doubles.
        /// </summary>
        public int CalcDamage(Human atk_human, Human def_human, int power, int defence, int atk_element, int def_element, bool critical, bool hightension)
        {
            if (atk_human != null && atk_human.type_ == Human.TYPE_RESIDENT)
            {
                if (apdat_.stageMap_.IsClearMap())
                {
                    return 0;
                }
            }
            int p = power;
            int d = defence;
            int ratio = 100;
            int atkRatio = apdat_.GetElementAffinity(atk_element, def_element);
            //相性
            if (atkRatio == 0)
            {
                //有利
                ratio += 100;
            }
            else if (atkRatio == 1)
            {
                ratio -= 50;
            }
            if (critical)
            {
                ratio += 100;
            }
            if (hightension)
            {
                ratio += 100;
            }
            if (comboFever_)
            {
                if (atk_human != null && atk_human.type_ == Human.TYPE_RESIDENT)
                {
                    ratio += 100;
                }
            }
            if (atk_human != null && atk_human.IsZekkoutyou())
            {
                ratio += 50;
            }
            if (atk_human != null && atk_human.IsZehhutyou())
            {
                power = power * 50 / 100;
            }
            if (def_human != null && def_human.IsZehhutyou())
            {
                d = d - defence * 50 / 100;
            }
            p = power * ratio / 100;
            if (comboFever_)
            {
                if (def_human != null && def_human.type_ == Human.TYPE_RESIDENT)
                {
                    d = d * 2;
                }
            }
            // Base damage p / 2 - d / 3 (not below 0) plus p / 2 divided by d / 5, scaled by a
            // random 80 to 99 percent, plus half the attacker's level, minimum 1. Example: power
            // 100, defense 60, no bonuses: 30 plus 50 / 12 = 4.17 gives 34.17, a roll of 90 gives
            // 30, and a level 10 attacker adds 5 for 35.
            float damage = p / 2f - d / 3f;
            if (damage < 0)
            {
                damage = 0;
            }
            float damageRandom = (p / 2f) / (d / 5f);
            if (damageRandom < 0)
            {
                damageRandom = 0;
            }
            float damageRandomTotal = damage + damageRandom;
            int random = AppData.Random4battle(20) + 80;
            int finalDamage = (int)(damageRandomTotal * random / 100f);
            if (atk_human != null)
            {
                finalDamage += atk_human.GetLevel() / 2;
            }
            if (finalDamage < 1)
            {
                finalDamage = 1;
            }
            return finalDamage;
        }
    }
}
