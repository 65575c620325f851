using java.io;
using kairo.unity.util;
using data;
using main;

namespace game
{
	/// <summary>
	/// 弾 (飛び道具)。ダメージは撃った時に Human が決める。ここは動きと見た目だけ。
	/// state_: 0 飛んでいる, 1 着弾 (resGame_ 109 の爆発), 2 消える
	/// </summary>
	public class Ballet
	{
		public const int STATE_MOVE = 0;
		public const int STATE_HIT = 1;
		public const int STATE_END = 2;

		// 着弾アニメのフレーム数
		const int HIT_FRAME = 8;
		// 山なりの高さ
		const int YAMANARI_HEIGHT = 40;

		public Human human_;
		public Human target_;
		public int attackId_;
		public int element_;
		public bool critical_;
		public float x_, y_, z_;
		public float fromX_, fromY_, fromZ_;
		public float toX_, toY_, toZ_;
		public float speed_;
		public int degree_;
		public int lostFrame_;
		public int frame_;
		public int state_;

		int moveFrame_;

		public void Serialize(OutputStream os)
		{
			AppData apdat = AppData.GetInstance();
			StreamUtil.WriteInt(os, apdat.humans_.IndexOf(human_));
			StreamUtil.WriteInt(os, target_ == null ? -1 : apdat.humans_.IndexOf(target_));
			StreamUtil.WriteInt(os, attackId_);
			StreamUtil.WriteInt(os, element_);
			StreamUtil.WriteBoolean(os, critical_);
			StreamUtil.WriteFloat(os, x_);
			StreamUtil.WriteFloat(os, y_);
			StreamUtil.WriteFloat(os, z_);
			StreamUtil.WriteFloat(os, fromX_);
			StreamUtil.WriteFloat(os, fromY_);
			StreamUtil.WriteFloat(os, fromZ_);
			StreamUtil.WriteFloat(os, toX_);
			StreamUtil.WriteFloat(os, toY_);
			StreamUtil.WriteFloat(os, toZ_);
			StreamUtil.WriteFloat(os, speed_);
			StreamUtil.WriteInt(os, degree_);
			StreamUtil.WriteInt(os, lostFrame_);
			StreamUtil.WriteInt(os, frame_);
			StreamUtil.WriteInt(os, state_);
			StreamUtil.WriteInt(os, moveFrame_);
		}

		public void Deserialize(InputStream stream)
		{
			AppData apdat = AppData.GetInstance();
			int h = StreamUtil.ReadInt(stream);
			human_ = h == -1 ? null : apdat.humans_.ElementAt(h);
			h = StreamUtil.ReadInt(stream);
			target_ = h == -1 ? null : apdat.humans_.ElementAt(h);
			attackId_ = StreamUtil.ReadInt(stream);
			element_ = StreamUtil.ReadInt(stream);
			critical_ = StreamUtil.ReadBoolean(stream);
			x_ = StreamUtil.ReadFloat(stream);
			y_ = StreamUtil.ReadFloat(stream);
			z_ = StreamUtil.ReadFloat(stream);
			fromX_ = StreamUtil.ReadFloat(stream);
			fromY_ = StreamUtil.ReadFloat(stream);
			fromZ_ = StreamUtil.ReadFloat(stream);
			toX_ = StreamUtil.ReadFloat(stream);
			toY_ = StreamUtil.ReadFloat(stream);
			toZ_ = StreamUtil.ReadFloat(stream);
			speed_ = StreamUtil.ReadFloat(stream);
			degree_ = StreamUtil.ReadInt(stream);
			lostFrame_ = StreamUtil.ReadInt(stream);
			frame_ = StreamUtil.ReadInt(stream);
			state_ = StreamUtil.ReadInt(stream);
			moveFrame_ = StreamUtil.ReadInt(stream);
		}

		AttackMotionData GetMotion()
		{
			return AppData.GetInstance().attackMotionData_[attackId_];
		}

		public void Update()
		{
			if (state_ == STATE_HIT) {
				frame_++;
				if (frame_ >= HIT_FRAME) {
					state_ = STATE_END;
				}
				return;
			}
			if (state_ != STATE_MOVE) {
				return;
			}
			AttackMotionData amd = GetMotion();
			// 周りを回る弾は frame_ の間待ってから追いかける
			if (target_ != null && frame_ > 0) {
				frame_--;
				return;
			}
			float spd = System.Math.Abs(speed_);
			if (target_ != null) {
				// 追尾
				toX_ = target_.x_;
				toY_ = target_.y_;
				if (MoveTo(spd)) {
					Hit();
				}
			} else if (amd.balletMoveStyle_ == AttackMotionData.BALLETMOVESTYLE_YAMANARI) {
				float len = System.Math.Abs(toX_ - fromX_);
				moveFrame_++;
				float t = len <= spd ? 1 : moveFrame_ * spd / len;
				if (t >= 1) {
					t = 1;
				}
				x_ = fromX_ + (toX_ - fromX_) * t;
				y_ = fromY_ + (toY_ - fromY_) * t;
				z_ = fromZ_ + (toZ_ - fromZ_) * t + YAMANARI_HEIGHT * 4 * t * (1 - t);
				if (t >= 1) {
					Hit();
				}
			} else if (amd.balletMoveStyle_ == AttackMotionData.BALLETMOVESTYLE_UEKARA) {
				z_ -= spd;
				if (z_ <= 0) {
					z_ = 0;
					Hit();
				}
			} else {
				if (amd.balletMoveStyle_ == AttackMotionData.BALLETMOVESTYLE_STRAIGHT) {
					x_ += speed_;
				}
				frame_++;
				lostFrame_--;
				if (lostFrame_ <= 0) {
					Hit();
				}
			}
		}

		// (toX_, toY_, toZ_) へ spd だけ進む。着いたら true
		bool MoveTo(float spd)
		{
			float dx = toX_ - x_, dy = toY_ - y_, dz = toZ_ - z_;
			float len = (float)System.Math.Sqrt(dx * dx + dy * dy + dz * dz);
			if (len <= spd) {
				x_ = toX_;
				y_ = toY_;
				z_ = toZ_;
				return true;
			}
			x_ += dx * spd / len;
			y_ += dy * spd / len;
			z_ += dz * spd / len;
			return false;
		}

		void Hit()
		{
			frame_ = 0;
			state_ = GetMotion().balletType_ == AttackMotionData.BALLETTYPE_NONE ? STATE_END : STATE_HIT;
		}

		// 飛んでいる弾の絵 (属性弾は resCom_、それ以外は resBody_ の攻撃の次の 2 つ: 右, 左)。-1 は描かない
		public int GetSeb()
		{
			AttackMotionData amd = GetMotion();
			if (amd.balletType_ == AttackMotionData.BALLETTYPE_NONE) {
				return -1;
			}
			if (amd.balletType_ == AttackMotionData.BALLETTYPE_ELEMENT) {
				return amd.seb_;
			}
			return amd.seb_ + 2 + (speed_ >= 0 ? 0 : 1);
		}

		public int GetAnimFrame()
		{
			AppData apdat = AppData.GetInstance();
			AttackMotionData amd = GetMotion();
			// 属性弾は属性ごとのフレーム
			if (amd.balletType_ == AttackMotionData.BALLETTYPE_ELEMENT) {
				return element_;
			}
			return apdat.drawCounter_ % apdat.resBody_.seb[GetSeb()].GetMaxFrame();
		}
	}
}
