using kairo.unity.form;
using kairo.unity.surface;

namespace form
{
	/// <summary>ゲームのフォーム管理（フォームの積み重ねと画面のキャプチャ）</summary>
	public class FormManager : FormManagerBase
	{
		/// <summary>サブメニューのフォーム番号</summary>
		public const int F_SUBMENU = FormId.SUBFORM;

		static FormManager instance_;
		bool capturing_;

		public static FormManager GetInstance()
		{
			if (instance_ == null) {
				instance_ = new FormManager();
				surface.SurfaceManager.Setup();
			}
			return instance_;
		}

		/// <summary>キャプチャ中はデバッグ表示などを描かない</summary>
		public override bool IsCapturing()
		{
			return capturing_;
		}

		/// <summary>画面をキャプチャする（キャプチャ用に全フォームを描き直す）</summary>
		public void Capture(SurfaceBase surface, object path, object callback, bool notice)
		{
			capturing_ = true;
			try {
				DrawAllForms();
			} finally {
				capturing_ = false;
			}
		}
	}
}
