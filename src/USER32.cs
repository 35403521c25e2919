using System;
using System.Runtime.InteropServices;
using System.Text;

namespace nsCyriVel
{
    /// <summary>
    ///  Win32 API 関連 ( 外部定義 ) user32.dll
    /// </summary>
    public class USER32
	{
		/// <summary>
		/// EnumWindows に渡すコールバック
		/// </summary>
		/// <param name="hwnd">トップレベル ウィンドウのハンドル</param>
		/// <param name="lParam">EnumWindows に渡した値</param>
		/// <returns>列挙を続けるときは true</returns>
		public delegate bool EnumerateWindowsCallback(IntPtr hwnd, int lParam);

		/// <summary>
		/// 画面上のトップレベル ウィンドウを列挙し、各ウィンドウのハンドルをコールバックに渡します。
		/// </summary>
		/// <param name="lpEnumFunc">コールバック。false を返すと列挙を止めます。</param>
		/// <param name="lParam">コールバックに渡す値</param>
		/// <returns>最後まで列挙したときは true</returns>
		[DllImport("user32.dll")]
		public static extern bool EnumWindows(EnumerateWindowsCallback lpEnumFunc, int lParam);

		/// <summary>
		/// ウィンドウが表示されているかどうかを返します。
		/// </summary>
		[DllImport("user32.dll")]
		public static extern bool IsWindowVisible(IntPtr hWnd);

		/// <summary>
		/// ウィンドウのクラス名を取得します。
		/// </summary>
		/// <param name="hWnd">ウィンドウのハンドル</param>
		/// <param name="lpClassName">クラス名を受け取るバッファ</param>
		/// <param name="nMaxCount">バッファの文字数 ( 終端を含む )</param>
		/// <returns>コピーした文字数。失敗したときは 0</returns>
		[DllImport("user32.dll", CharSet=CharSet.Unicode)]
		public static extern int GetClassName(IntPtr hWnd, StringBuilder lpClassName, int nMaxCount);

		/// <summary>
		/// ウィンドウ名の文字数を返します。
		/// </summary>
		[DllImport("user32.dll", CharSet=CharSet.Unicode)]
		public static extern int GetWindowTextLength(IntPtr hWnd);

		/// <summary>
		/// ウィンドウ名を取得します。
		/// </summary>
		/// <param name="hWnd">ウィンドウのハンドル</param>
		/// <param name="lpString">ウィンドウ名を受け取るバッファ</param>
		/// <param name="nMaxCount">バッファの文字数 ( 終端を含む )</param>
		/// <returns>コピーした文字数</returns>
		[DllImport("user32.dll", CharSet=CharSet.Unicode)]
		public static extern int GetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount);

		/// <summary>
		/// 親または所有者のウィンドウを返します。
		/// </summary>
		/// <param name="hwnd">ウィンドウのハンドル</param>
		/// <param name="gaFlags">GA_PARENT、GA_ROOT、GA_ROOTOWNER</param>
		[DllImport("user32.dll")]
		public static extern IntPtr GetAncestor(IntPtr hwnd, Ancestor gaFlags);

		/// <summary>
		/// ウィンドウの表示状態と位置を取得します。
		/// </summary>
		/// <param name="hWnd">ウィンドウのハンドル</param>
		/// <param name="lpwndpl">結果を受け取る構造体。length に構造体のサイズを入れてから渡します。</param>
		[DllImport("user32.dll")]
		public static extern bool GetWindowPlacement(IntPtr hWnd, ref WINDOWPLACEMENT lpwndpl);
	}
}
