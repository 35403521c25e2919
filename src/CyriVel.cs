using System;
using System.Collections.Generic;
using System.Management;
using Microsoft.Win32.SafeHandles;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Text;

namespace nsCyriVel
{
    /// <summary>
    ///  Win32 API 関連 ( 外部定義 )
    /// </summary>
    public class NETAPI32
	{
		[ Flags ]
		/// <summary>
		/// サーバーの種類のフラグ
		/// </summary>
		public enum ESERVERTYPE : uint
		{
            /// <summary>
            /// LAN Manager 2.x Workstation.
            /// このサーバーはクエリを実行できます。
            /// </summary>
            SV_TYPE_WORKSTATION     = 0x00000001,
            /// <summary>
            /// LAN Manager 2.x Server.
            /// このサーバーはクエリを実行できます。
            /// </summary>
            SV_TYPE_SERVER          = 0x00000002,
            /// <summary>
            ///  SQL Server.
            /// このサーバーはクエリを実行できます。
            /// </summary>
            SV_TYPE_SQLSERVER       = 0x00000004,
            /// <summary>
            /// Primary Domain Controller.
            /// この値は、サーバーによって存在宣言されます。
            /// 存在の宣言は、5 分ごとに行われます。
            /// </summary>
            SV_TYPE_DOMAIN_CTRL     = 0x00000008,
            /// <summary>
            /// バックアップ ドメイン コントローラ.
            /// </summary>
            SV_TYPE_DOMAIN_BAKCTRL  = 0x00000010,
            /// <summary>
            /// 時刻の送信元となるサーバー。
            /// この値は、サーバーによって存在宣言されます。
            /// 存在の宣言は、5 分ごとに行われます。
            /// </summary>
            SV_TYPE_TIME_SOURCE     = 0x00000020,
            /// <summary>
            /// このサーバーで AppleTalk Filing Protocol Service が動作しています。
            /// </summary>
            SV_TYPE_AFP             = 0x00000040,
            /// <summary>
            /// Novell サーバー
            /// </summary>
            SV_TYPE_NOVELL          = 0x00000080,
            /// <summary>
            /// Domain Managed Server
            /// </summary>
            SV_TYPE_DOMAIN_MEMBER   = 0x00000100,
            /// <summary>
            /// This server shares one or more printer queues.
            /// </summary>
            SV_TYPE_PRINTQ_SERVER   = 0x00000200,
            /// <summary>
            /// Windows NT Server.
            /// </summary>
            SV_TYPE_DIALIN_SERVER   = 0x00000400,
            /// <summary>
            /// Xenix Server.
            /// </summary>
            SV_TYPE_XENIX_SERVER    = 0x00000800,
            /// <summary>
            /// Windows NT Server.
            /// </summary>
            SV_TYPE_SERVER_UNIX     = SV_TYPE_XENIX_SERVER,
            /// <summary>
            /// Windows NT Server.
            /// </summary>
            SV_TYPE_NT              = 0x00001000,
            /// <summary>
            /// Server running Windows for Workgroups.
            /// </summary>
            SV_TYPE_WFW             = 0x00002000,
            /// <summary>
            /// Micorsoft File and Print sharing.
            /// </summary>
            SV_TYPE_SERVER_MFPN     = 0x00004000,
            /// <summary>
            /// Microsoft Windows NT.
            /// </summary>
            SV_TYPE_SERVER_NT       = 0x00008000,
            /// <summary>
            /// Server that can run the browser service.
            /// </summary>
            SV_TYPE_POTENTIAL_BROWSER       = 0x00010000,
            /// <summary>
            /// Backup browser server.
            /// </summary>
            SV_TYPE_BACKUP_BROWSER     = 0x00020000,
            /// <summary>
            /// Master browser server.
            /// </summary>
            SV_TYPE_MASTER_BROWSER     = 0x00040000,
            /// <summary>
            /// Domain controller for wide-area network.
            /// </summary>
            SV_TYPE_DOMAIN_MASTER      = 0x00080000,
            /// <summary>
            /// Windows NT non-DC server
            /// </summary>
            SV_TYPE_SERVER_OSF         = 0x00100000,
            /// <summary>
            /// Windows NT non-DC server
            /// </summary>
            SV_TYPE_SERVER_VMS         = 0x00200000,
				
            /// <summary>
            /// Windows Server
            /// </summary>
            SV_TYPE_WINDOWS         = 0x00400000,
				
            /// <summary>
            /// Dfs Root
            /// </summary>
            SV_TYPE_DFS             = 0x00800000,
				
            /// <summary>
            /// Cluster Virtual Server
            /// </summary>
            SV_TYPE_CLUSTER_NT     = 0x01000000,
				
            /// <summary>
            /// Windows Server
            /// </summary>
            SV_TYPE_DCE             = 0x10000000,
				
            /// <summary>
            /// Alternate name transport
            /// </summary>
            SV_TYPE_ALTERNATE_XPORT     = 0x20000000,
				
            /// <summary>
            /// LAN local only
            /// </summary>
            SV_TYPE_LOCAL_LIST_ONLY     = 0x40000000,
				
            /// <summary>
            /// Bit-flag for ports that can be enumerated
            /// </summary>
            SV_TYPE_DOMAIN_ENUM     = 0x80000000,
            /// <summary>
            /// Every bit is set, so this value matches every server type above.
            /// </summary>
            SV_TYPE_ALL     = 0xFFFFFFFF
		}
		
		/// <summary>
		///  共有リソースの種類
		/// </summary>
		public enum ESHARETYPE : uint
		{
			/// <summary>
			/// マウント可能なファイル システム ツリー
			/// </summary>
			STYPE_DISKTREE	= 0,
			
			/// <summary>
			/// 印刷キュー
			/// </summary>
			STYPE_PRINTQ	= 1,
			
			/// <summary>
			/// COM デバイス
			/// </summary>
			STYPE_DEVICE	= 2,
			
			/// <summary>
			/// プロセス間通信
			/// </summary>
			STYPE_IPC		= 3,
			
			/// <summary>
			///  特別な共有で、使用方法は種類によって異なります。
			///  このリソースにメッセージを送信するために使用される
			/// IPC $ は以下のとおりです。
			/// 1) ネットワーク経由でこのコンピュータに接続するには、
			///  この種類を使用する必要があります。
			/// 2) 特にサーバー列挙の際に、特殊なリソースを
			///     システムに接続する際に注意する必要があります
			/// </summary>
			STYPE_SPECIAL	= 0x80000000
		}
		
        /// <summary>
        /// No error has occurred
		/// エラーは発生していません。
        /// </summary>
        public const ushort NERR_Success = 0;
        /// <summary>
        /// 基本数値
        /// </summary>
        public const ushort NERR_BASE = 2100;
        /// <summary>
        /// 最大長
        /// </summary>
        public const uint MAX_PREFERRED_LENGTH = 0xFFFFFFFF;
        /// <summary>
        /// ディスク リソース
        /// </summary>
        public const uint STYPE_DISKTREE = 0;
        /// <summary>
        /// プリンタ リソース
        /// </summary>
        public const uint STYPE_PRINTQ = 1;
        /// <summary>
        /// COM デバイス
        /// </summary>
        public const uint STYPE_DEVICE = 2;
        /// <summary>
        /// プロセス間通信 (IPC) リソース
        /// </summary>
        public const uint STYPE_IPC = 3;
        /// <summary>
        /// 特別なリソース
        /// </summary>
        public const uint STYPE_SPECIAL = 0x80000000;
        /// <summary>
        /// Informational Level 0
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
        public struct SHARE_INFO_0
        {
            /// <summary>
            /// share name
            /// </summary>
            [MarshalAs(UnmanagedType.LPWStr)]
            public string shi0_netname;
        }
        /// <summary>
        /// Informational Level 1
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
        public struct SHARE_INFO_1
        {
            /// <summary>
            /// share name
            /// </summary>
            [MarshalAs(UnmanagedType.LPWStr)]
            public string shi1_netname;
            /// <summary>
            /// ESHARETYPE reference or bitmask.
            /// </summary>
            [MarshalAs(UnmanagedType.U4)]
            public ESHARETYPE shi1_type;
            /// <summary>
            /// share comment
            /// </summary>
            [MarshalAs(UnmanagedType.LPWStr)]
            public string shi1_remark;
        }
		
        /// <summary>
        /// Informational Level 100
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
        public struct SERVER_INFO_100
        {
            /// <summary>
            /// platformid
            /// </summary>
            [MarshalAs(UnmanagedType.U4)]
            uint sv100_platform_id;
            /// <summary>
            /// server's name
            /// </summary>
            [MarshalAs(UnmanagedType.LPWStr)]
            public string sv100_name;
        }
        /// <summary>
        /// Informational Level 101
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
        public struct SERVER_INFO_101
        {
            /// <summary>
            /// platformid
            /// </summary>
            [MarshalAs(UnmanagedType.U4)]
            public uint sv101_platform_id;
            /// <summary>
            /// server's name
            /// </summary>
            [MarshalAs(UnmanagedType.LPWStr)]
            public string sv101_name;
            /// <summary>
            /// This is the major operating system version number.
            /// </summary>
            [MarshalAs(UnmanagedType.U4)]
            public uint sv101_version_major;
            /// <summary>
            /// This is the minor operating system version number.
            /// </summary>
            [MarshalAs(UnmanagedType.U4)]
            public uint sv101_version_minor;
            /// <summary>
            /// This is a bitmap that defines the server type.
            /// </summary>
            [MarshalAs(UnmanagedType.U4)]
            public uint sv101_type;
            /// <summary>
            /// This is a null-terminated string that specifies comment or description of the server.
            /// </summary>
            [MarshalAs(UnmanagedType.LPWStr)]
            public string sv101_comment;
        }
        /// <summary>
        /// Workstation Information Level 100
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
        public struct WKSTA_INFO_100
        {
            /// <summary>
            /// query for a sample of platform ID values
            /// </summary>
            [MarshalAs(UnmanagedType.U4)]
            public uint wki100_platform_id;
            
            /// <summary>
            /// computer name
            /// netbios name for the machine
            /// </summary>
            [MarshalAs(UnmanagedType.LPWStr)]
            public string wki100_computername;

            /// <summary>
            /// default domain for workstation
            /// </summary>
            [MarshalAs(UnmanagedType.LPWStr)]
            public string wki100_langroup;

            /// <summary>
            /// NT_VERSION_MAJOR
            /// </summary>
            [MarshalAs(UnmanagedType.U4)]
            public uint wki100_ver_major;

            /// <summary>
            /// NT_VERSION_MINOR
            /// </summary>
            [MarshalAs(UnmanagedType.U4)]
			public uint wki100_ver_minor;
        }
		
		/// <summary>
		/// 共有リソースの列挙を開始します。
		/// </summary>
		/// <param name="servername">共有リソースの一覧を取得するコンピュータの DNS または NetBIOS 名を指定します。このパラメータは、構造体の API 呼び出しではサポートされていません。
		/// 既定値はローカル コンピュータです。</param>
		/// <param name="level">表示する情報のレベルを指定します。有効な値は 0、1、2、502 です。
		/// 0: 各共有リソース記述が SHARE_INFO_0 構造体として保存されます。
		/// 1: 各共有リソース記述が SHARE_INFO_1 構造体として保存されます。
		/// 2: 各共有リソース記述が SHARE_INFO_2 構造体として保存されます。
		/// 502: 各共有リソース記述が SHARE_INFO_502 構造体として保存されます。</param>
		/// <param name="bufptr">戻り引数。char の配列へのポインターが返ります。このバッファーには内部テーブルが入ります。</param>
		/// <param name="prefmaxlen">返されるデータの最大長をバイト単位で指定します。MAX_PREFERRED_LENGTH を使用すると、優先最大長をデフォルトの長さ (つまりすべて) に設定できます。</param>
		/// <param name="entriesread">戻り引数。実際に列挙されたリソース数を示す引数へのポインター。</param>
		/// <param name="totalentries">戻り引数。列挙されるリソースの合計数を示す引数へのポインター。</param>
		/// <param name="resume_handle">戻り引数。共有リソースの一覧の再開に使用する、ハンドルへのポインター。API は、一覧を再開しない場合に 0 でなければ成りません。</param>
		/// <returns></returns>
		[DllImport("netapi32.dll", CharSet=CharSet.Unicode)]
		public static extern ushort NetShareEnum(StringBuilder servername,uint level,ref System.IntPtr bufptr,uint prefmaxlen,ref uint entriesread,ref uint totalentries,ref uint resume_handle);
		
		/// <summary>
		///  リソースの一覧を取得します。
		/// </summary>
		/// <param name="servername">共有リソースの一覧を取得するコンピュータの DNS または NetBIOS 名を指定します。このパラメータは、構造体の API 呼び出しではサポートされていません。
		/// 既定値はローカル コンピュータです。</param>
		/// <param name="level">表示する情報のレベルを指定します。有効な値は 0 と 1 です。
		/// 0: 各共有リソース記述が SHARE_INFO_0 構造体として保存されます。
		/// 1: 各共有リソース記述が SHARE_INFO_1 構造体として保存されます。</param>
		/// <param name="bufptr">戻り引数。char の配列へのポインターが返ります。このバッファーには内部テーブルが入ります。</param>
		/// <param name="prefmaxlen">返されるデータの最大長をバイト単位で指定します。MAX_PREFERRED_LENGTH を使用すると、優先最大長をデフォルトの長さ (つまりすべて) に設定できます。</param>
		/// <param name="entriesread">戻り引数。実際に列挙されたリソース数を示す引数へのポインター。</param>
		/// <param name="totalentries">戻り引数。列挙されるリソースの合計数を示す引数へのポインター。</param>
		/// <param name="servertype">各共有リソースの種類。</param>
		/// <param name="domain">システムを表示する.</param>
		/// <param name="resume_handle">戻り引数。共有リソースの一覧の再開に使用する、ハンドルへのポインター。API は、一覧を再開しない場合に 0 でなければ成りません。</param>
		/// <returns></returns>
        [DllImport("netapi32.dll", CharSet=CharSet.Unicode)]
        public static extern ushort NetServerEnum(StringBuilder servername,uint level,out IntPtr bufptr,uint prefmaxlen, out uint entriesread,out uint totalentries, [MarshalAs(UnmanagedType.U4)] ESERVERTYPE servertype, StringBuilder domain, ref uint resume_handle );
		
		/// <summary>
		/// ローカル コンピューターのワークステーション情報を返します。オペレーティング システムが Windows NT Server の場合は、ワークステーション サービスがサーバー サービスで使用されているため、ワークステーション サービスは動作しなくなります。
		/// </summary>
		/// <param name="servername">ドメインへのデータの発送先のコンピューターの名前。リモート システムを指定する場合は、サーバー名の先頭に \\ を付けます。</param>
		/// <param name="level">表示する情報のレベルを指定します。Workstation Level 100 の情報</param>
		/// <param name="bufptr">戻り引数。char の配列へのポインターが返ります。このバッファーには内部テーブルが入ります。</param>
		/// <returns></returns>
        [DllImport("netapi32.dll", CharSet=CharSet.Unicode)]
        public static extern ushort NetWkstaGetInfo(StringBuilder servername,uint level,out IntPtr bufptr);

		/// <summary>
		/// IntPtr 型バッファを解放します。
		/// </summary>
		[DllImport("netapi32.dll", CharSet = CharSet.Unicode)]
		public static extern ushort NetApiBufferFree(IntPtr Buffer);

		/// <summary>
		/// SERVER_INFO_100 配列のバッファを解放します。
		/// </summary>
		[DllImport("netapi32.dll", CharSet = CharSet.Unicode)]
		public static extern ushort NetApiBufferFree([MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] NETAPI32.SERVER_INFO_100[] Buffer);
	}

	/// <summary>
	/// ウィンドウメッセージ処理のイベントハンドラ
	/// </summary>
	public delegate void MessageEventHandler(object Sender, ref Message msg, ref bool Handled);

	/// <summary>
	/// メッセージ処理のイベントを公開するウィンドウ
	/// </summary>
	public class NativeWindowWithMessages : NativeWindow
	{
		public event MessageEventHandler ProcessMessage;

		protected override void WndProc(ref Message m)
		{
			if ( ProcessMessage != null )
			{
				bool Handled = false;

				ProcessMessage(this, ref m, ref Handled);

				// The base handler runs only when no subscriber set Handled; with several
				// subscribers, any one of them setting it suppresses the default processing.
				if ( Handled == false )
					base.WndProc(ref m);
			}
			else
				base.WndProc (ref m);
		}
	}

	/// <summary>
	/// 名前がないウィンドウ
	/// </summary>
	public class DummyWindowWithMessages : NativeWindowWithMessages, IDisposable
	{
		public DummyWindowWithMessages()
		{
			// 親なしのウィンドウをハンドル化（名前なし）
			CreateParams C = new CreateParams();
			C.Caption = "";
			// Default CreateParams have no parent and no caption, so this creates a hidden window
			// used only to receive messages.
			this.CreateHandle( C );
		}

		public void Dispose()
		{
			// Guards against destroying a handle that is already zero, so calling Dispose twice is
			// harmless.
			if ( Handle != IntPtr.Zero )
				this.DestroyHandle();
		}
	}

	/// <summary>
	/// EnumWindowsProc を使用して返された値1つ分のデータ
	/// </summary>
	public class EnumWindowsOneData : IComparer<EnumWindowsOneData>, IComparable<EnumWindowsOneData>
	{
		private string   m_szName              = "";                        // ウィンドウ名
		private string   m_szClassName         = "";                        // クラス名
		private IntPtr   m_ipWindowHandle      = System.IntPtr.Zero;        // ウィンドウハンドル
		private IntPtr   m_ipParentWindowHandle = System.IntPtr.Zero;       // 親ウィンドウハンドル

		private int                 m_iTop    = 100;                         // ウィンドウの情報 表示位置(Top)
		private int                 m_iLeft   = 100;                         // ウィンドウの情報 表示位置(Left)
		private int                 m_iWidth  = 100;                         // ウィンドウの情報 サイズ(Width)
		private int                 m_iHeight = 100;                         // ウィンドウの情報 サイズ(height)
		/// <summary>
		/// SW_SHOWNORMAL is the default state when no placement was read.
		/// </summary>
		private ShowWindowCommands  m_eShowCmd = ShowWindowCommands.SW_SHOWNORMAL;      // ウィンドウの情報　状態

		public EnumWindowsOneData()
		{
			InitMember();
		}

		public EnumWindowsOneData
		(
			string   szName,
			string   szClassName,
			IntPtr   ipWindowHandle,
			IntPtr   ipParentWindowHandle
		)
		{
			InitMember();

			m_szName   			= szName;
			m_szClassName      	= szClassName;
			m_ipWindowHandle     = ipWindowHandle;
			m_ipParentWindowHandle = ipParentWindowHandle;
		}

		public EnumWindowsOneData
		(
			string   szName,
			string   szClassName,
			IntPtr   ipWindowHandle,
			IntPtr   ipParentWindowHandle,
			int      iTop,
			int      iLeft,
			int      iWidth,
			int      iHeight,
			ShowWindowCommands			eShowCmd
		)
		{
			InitMember();

			m_szName      	     = szName;
			m_szClassName      	 = szClassName;
			m_ipWindowHandle     = ipWindowHandle;
			m_ipParentWindowHandle = ipParentWindowHandle;
			m_iTop				 = iTop;
			m_iLeft				 = iLeft;
			m_iWidth			 = iWidth;
			m_iHeight			 = iHeight;
			m_eShowCmd			 = eShowCmd;
		}

		/// <summary>
		/// ウィンドウ名
		/// </summary>
		public string Name
		{
			get {
				return m_szName;
			}
			set {
				m_szName = value;
			}
		}
		/// <summary>
		/// クラス名
		/// </summary>
		public string ClassName
		{
			get {
				return m_szClassName;
			}
			set {
				m_szClassName = value;
			}
		}

		/// <summary>
		/// ウィンドウ ハンドル
		/// </summary>
		public IntPtr WindowHandle
		{
			get {
				return m_ipWindowHandle;
			}
			set {
				m_ipWindowHandle = value;
			}
		}

		/// <summary>
		/// 親ウィンドウ ハンドル
		/// </summary>
		public IntPtr ParentWindowHandle
		{
			get {
				return m_ipParentWindowHandle;
			}
			set {
				m_ipParentWindowHandle = value;
			}
		}

		/// <summary>
		/// ウィンドウの情報 表示位置(Top)
		/// </summary>
		public int Top
		{
			get {
				return m_iTop;
			}
			set {
				m_iTop = value;
			}
		}

		/// <summary>
		/// ウィンドウの情報 表示位置(Left)
		/// </summary>
		public int Left
		{
			get {
				return m_iLeft;
			}
			set {
				m_iLeft = value;
			}
		}

		/// <summary>
		/// ウィンドウの情報 サイズ(Width)
		/// </summary>
		public int Width
		{
			get {
				return m_iWidth;
			}
			set {
				m_iWidth = value;
			}
		}

		/// <summary>
		/// ウィンドウの情報 サイズ(height)
		/// </summary>
		public int Height 
		{
			get {
				return m_iHeight;
			}
			set {
				m_iHeight = value;
			}
		}
		
		/// <summary>
		/// ウィンドウの情報 状態
		/// </summary>
		public ShowWindowCommands ShowCmd
		{
			get {
				return m_eShowCmd;
			}
			set {
				m_eShowCmd = value;
			}
		}
		
		/// <summary>
		/// 変数 の初期化
		/// </summary>
		private void InitMember()
		{
			try {
				m_szName     	   = "";
				m_szClassName      = "";
				m_ipWindowHandle   = System.IntPtr.Zero;
				m_ipParentWindowHandle = System.IntPtr.Zero;
				m_iTop	 		   = 100;
				m_iLeft    		   = 100;
				m_iWidth  		   = 100;
				m_iHeight  		   = 100;
				m_eShowCmd		   = ShowWindowCommands.SW_SHOWNORMAL;
			}
			catch {
			}
		}
		
        /// <summary>
        /// 比較関数
        /// </summary>
        public int 			Compare( EnumWindowsOneData x, EnumWindowsOneData y)	
        {
        	int					iRet;
        	
			try {
				// Order used here: null names first, then empty names, then the rest by
				// culture-aware string.CompareTo. For example, null < "" < "A" < "B".
				if ( x.Name == null )
				{
					if ( y.Name == null )
					{
						iRet = 0;
					}
					else
					{
						iRet = -1;
					}
				}
				else
				{
					if ( y.Name == null )
					{
						iRet = 1;
					}
					else
					{
						if ( x.Name.Length == 0 )
						{
							if ( y.Name.Length == 0 )
							{
								iRet = 0;
							}
							else
							{
								iRet = -1;
							}
						}
						else
						{
							if ( y.Name.Length == 0 )
							{
								iRet = 1;
							}
							else
							{
								iRet = x.Name.CompareTo(y.Name);
							}
						}
					}
				}
				
				return iRet;
			}
			catch ( Exception E ) {
				throw new Exception("メソッド"+System.Reflection.MethodBase.GetCurrentMethod().Name+" でエラーが発生", E);
			}
        }
		
        /// <summary>
        /// 比較(CompareTo)
        /// </summary>
		public int	CompareTo(	EnumWindowsOneData		x	)
		{
			// Unlike Compare, this has no null handling: a null m_szName on this object or on x
			// throws. Only Name's setter can make it null.
			return m_szName.CompareTo(x.m_szName);
		}
	}


	/// <summary>
	/// ウィンドウの列挙
	/// </summary>
	public class EnumWindows
	{
		private string                      m_szErrorMessage = "";                            // エラーメッセージ
		
		private List<EnumWindowsOneData>    m_aDataList      = new List<EnumWindowsOneData>();                     // データ
		private List<bool>    					m_ablValidData   = new List<bool>   ();                     // データ有効／無効(非表示)
		private List<string>   					m_aszValidClassNameList = new List<string>();               // 列挙対象のクラス名。何も指定していなければ全て。
		private bool          					m_blIgnoreInvisibleWindow = true;                 // 表示されていないウィンドウは無視する


		// CheckValidClassName内で使用する変数
		private string                      		m_szNowCheckingClassName = "";
		
		

		public EnumWindows()
		{
		}

		/// <summary>
		/// エラーメッセージ の取得
		/// </summary>
		public string ErrorMessage
		{
			get {
				return m_szErrorMessage;
			}
		}

		/// <summary>
		/// データ の getter/setter
		/// </summary>
		public List<EnumWindowsOneData> Data
		{
			get {
				return m_aDataList;
			}
			// Replacing Data does not replace ValidData, so the caller must keep the two lists the
			// same length.
			set {
				m_aDataList = value;
			}
		}

		/// <summary>
		/// データ の indexerでの getter/setter
		/// </summary>
		public EnumWindowsOneData this[int iIndex]
		{
			get {
				// An out-of-range index returns a fresh default entry instead of throwing, and the
				// setter ignores out-of-range writes silently.
				if (( 0 <= iIndex) && (iIndex < m_aDataList.Count )) {
					return m_aDataList[iIndex];
				}
				else {
					return new EnumWindowsOneData();
				}
			}
			set {
				if (( 0 <= iIndex) && (iIndex < m_aDataList.Count )) {
					m_aDataList[iIndex] = value;
				}
			}
		}


		/// <summary>
		/// データ の数 の取得(indexer用)
		/// </summary>
		public int  DataCount
		{
			get {
				return m_aDataList.Count;
			}
		}

		/// <summary>
		/// データ有効／無効(非表示) の setter/getter
		/// </summary>
		public List<bool> ValidData 
		{
			get {
				return m_ablValidData;
			}
			set {
				m_ablValidData = value;
			}
		}

		/// <summary>
		/// 列挙対象のクラス名の setter/getter
		/// </summary>
		public List<string>	ValidClassNameList
		{
			get {
				return m_aszValidClassNameList;
			}
			set {
				m_aszValidClassNameList = value;
			}
		}

		/// <summary>
		/// 表示されていないウィンドウは無視する かどうか の setter/getter
		/// </summary>
		public bool IgnoreInvisibleWindow 
		{
			get {
				return m_blIgnoreInvisibleWindow;
			}
			set {
				m_blIgnoreInvisibleWindow = value;
			}
		}

		/// <summary>
		/// エラーメッセージ を空にする
		/// </summary>
		public void   ClearError()
		{
			SetError("");
		}

		/// <summary>
		/// エラーメッセージ の Setter
		/// </summary>
		private void  SetError(  string  szMessage  )
		{
			m_szErrorMessage = szMessage;
		}

		/// <summary>
		/// 全てを初期でクリア
		/// </summary>
		public void   AllClear()
		{
			m_aDataList.Clear();
            m_aDataList.TrimExcess();
			m_ablValidData.Clear();
			m_ablValidData.TrimExcess();

            m_aszValidClassNameList.Clear();
            m_aszValidClassNameList.TrimExcess();
		}

		/// <summary>
		/// データを初期化する
		/// </summary>
		public void ClearData()
		{
			m_aDataList.Clear();
			m_aDataList.TrimExcess();
			m_ablValidData.Clear();
			m_ablValidData.TrimExcess();
		}

		/// <summary>
		/// データを足す
		/// </summary>
		public int			Add(EnumWindowsOneData  tyEnumWindowsOne
	    )
		{
			int					iRet;
			
			iRet = -1;
			
			try {
				// Data and ValidData are appended together so the same index refers to one window
				// in both lists.
				m_aDataList.Add(tyEnumWindowsOne);
				m_ablValidData.Add(true);                  // すべて有効にしておく

				// Returns the new count, so the first Add returns 1; -1 means failure, with the
				// reason in ErrorMessage.
				iRet = m_aDataList.Count;
			}
			catch ( Exception E ) {
				SetError("Add:"+E.Message);
				iRet = -1;
			}
			
			return iRet;
		}

		/// <summary>
		/// データを はずす
		/// </summary>
		public int 		RemoveLast()
		{
			int					iRet;
			int					iLastIndex;
			
			iRet = -1;
			iLastIndex = -1;
			
			try {
				iLastIndex = m_aDataList.Count - 1;
				
				// On an empty list nothing is removed and 0 is returned.
				if ( iLastIndex >= 0 )
				{
				    m_aDataList.RemoveAt(iLastIndex);
					// Removes the flag at the same index so both lists keep equal length; this
					// assumes ValidData was not replaced through its setter with a shorter list.
					m_ablValidData.RemoveAt(iLastIndex);
				}

				iRet = m_aDataList.Count;
			}
			catch ( Exception E ) {
				SetError("RemoveLast:"+E.Message);
				iRet = -1;
			}
			
			return iRet;
		}

		/// <summary>
		/// ウィンドウの列挙を実行する
		/// </summary>
		public bool			RunEnumWindows()
		{
		    bool			blRet = true;

			// Results are appended to the existing Data, so call ClearData first to avoid entries
			// from an earlier run.
			if( USER32.EnumWindows
		    (
		      new USER32.EnumerateWindowsCallback(     EnumWindowsProc     ),
		      0
		    )	)
			{
				blRet = true;
			}
			else
			{
				blRet = false;
			}
		        
		    return blRet;
		}
		
		/// <summary>
		/// ウィンドウの列挙用メソッド
		/// </summary>
		public bool    EnumWindowsProc
		(
			IntPtr               hwnd,
			int                  lParam
		)
		{
			bool						blRet;                      // メソッドへの返り値
			bool						blValueGot = true;          // ウィンドウの情報

			StringBuilder				sb;
			
			// EnumWindowsProc用パラメータ
			IntPtr               		ipParentWindowHandle = System.IntPtr.Zero;  // 親ウィンドウのハンドル
			string              		szWindowText = "";          // ウィンドウの文字列
			string              		szClassText  = "";          // クラス名
			
			EnumWindowsOneData   		tyEnumWindowsOne;
			
			int                  		iWindowTop    = 0;          // ウィンドウの情報 表示位置(Top)
			int                  		iWindowLeft   = 0;          // ウィンドウの情報 表示位置(Left)
			int                  		iWindowWidth  = 0;          // ウィンドウの情報 サイズ(Width)
			int                  		iWindowHeight = 0;          // ウィンドウの情報 サイズ(height)
			ShowWindowCommands   		eShowCmd = ShowWindowCommands.SW_SHOWNORMAL;  // ウィンドウの情報　状態
	
			blRet = true;

			try {
				// 表示されていないウィンドウを「処理しない」ときは、可視でないウィンドウを除く
				if ( ( blValueGot     )    &&
					( m_blIgnoreInvisibleWindow   )   && 
					( ! ( USER32.IsWindowVisible(hwnd) ) )
					)
				{
					blValueGot = false;
				}

				// クラス名を取得する
				if ( blValueGot )
				{
					sb = new StringBuilder(1024);

					// A zero return means the class name could not be read; the empty string is
					// then checked against the class filter like any other name.
					if( USER32.GetClassName( hwnd, sb, 1024 ) > 0 )
					{
						szClassText = sb.ToString();                                         // 見つかった
					}
					else
					{
						szClassText = "";                                                    // 見つからない
					}
				}

				// 必要なクラスの中に無ければ返る
				if ( ( blValueGot     )   && 
					( ! CheckValidClassName(szClassText)  )
					)
				{
					blValueGot = false;
				}

				// ウィンドウ名を得る
				if ( blValueGot )
				{
					// The text buffer holds 261 characters including the terminator, so longer
					// titles are cut to 260 characters.
					if( USER32.GetWindowTextLength(hwnd) > 0 )
					{
						sb = new StringBuilder(261);
						if( USER32.GetWindowText( hwnd, sb, 261 ) > 0 )
						{
							szWindowText = sb.ToString();                     // ウィンドウ名が見つかった
						}
						else
						{
							szWindowText = "";                                // ウィンドウ名が見つからない
						}
					}
					else
					{
						szWindowText = "";                                    // ウィンドウ名の文字数が 0
					}

					// GA_ROOTOWNER walks both parent and owner links; for a window with no owner
					// this returns the window itself, not zero.
					ipParentWindowHandle = USER32.GetAncestor(hwnd, Ancestor.GA_ROOTOWNER);		
				}

				// ウィンドウの情報 を得る
				if ( blValueGot   )
				{

					WINDOWPLACEMENT		tyValue;
					tyValue = new WINDOWPLACEMENT();
					// GetWindowPlacement requires length set to the structure size before the
					// call; with any other value the call fails and the fallback 100/100/100/100
					// values are used.
					tyValue.length = (uint)Marshal.SizeOf(tyValue);

					if ( USER32.GetWindowPlacement( hwnd, ref tyValue ))
					{
						iWindowTop    = tyValue.rcNormalPosition.top;
						iWindowLeft   = tyValue.rcNormalPosition.left;
						// Width and height come from the restored (normal) rectangle, not the
						// current one, so a maximized or minimized window reports its restored
						// size. For example, left 50 and right 850 give a width of 800.
						iWindowWidth  = tyValue.rcNormalPosition.right - tyValue.rcNormalPosition.left;
						iWindowHeight = tyValue.rcNormalPosition.bottom - tyValue.rcNormalPosition.top;
												
						eShowCmd = tyValue.showCmd;
					}
					else
					{
						// These fallback values match the defaults in
						// EnumWindowsOneData.InitMember, so a failed query gives the same values
						// as an empty entry.
						iWindowTop    = 100;
						iWindowLeft   = 100;
						iWindowWidth  = 100;
						iWindowHeight = 100;
						
						eShowCmd  = ShowWindowCommands.SW_SHOWNORMAL;
					}
					
				}

				// 値を 記憶構造体 に入れる
				if ( blValueGot      )
				{
					tyEnumWindowsOne = new EnumWindowsOneData();
					tyEnumWindowsOne.Name   			  = szWindowText;
					tyEnumWindowsOne.ClassName   		  = szClassText;
					tyEnumWindowsOne.WindowHandle   	  = hwnd; 
					tyEnumWindowsOne.ParentWindowHandle = ipParentWindowHandle;

					tyEnumWindowsOne.Top     = iWindowTop   ;
					tyEnumWindowsOne.Left    = iWindowLeft  ;
					tyEnumWindowsOne.Width   = iWindowWidth ;
					tyEnumWindowsOne.Height  = iWindowHeight ;
					tyEnumWindowsOne.ShowCmd = eShowCmd;
				
				// 末尾に足す
					Add(tyEnumWindowsOne);
				}
			}
			catch ( Exception E )
			{
				SetError(E.Message);
				blRet = false;
			}

			// Returning false from the callback stops EnumWindows, so one exception ends the whole
			// enumeration, and RunEnumWindows then returns false.
			return blRet; 
			
		}
		
		/// <summary>
		/// 可能性のあるクラス名はチェックすること。
		/// </summary>
		private bool			CheckValidClassName
		(
		  string						szClassName
		)
		{
			bool						blRet;
			
			blRet = false;
			
			// An empty list means no class filter, so every class name passes; a non-empty list
			// admits only names equal to one of its entries.
			if ( m_aszValidClassNameList.Count > 0 )
			{
				m_szNowCheckingClassName = szClassName;
				
				if ( m_aszValidClassNameList.FindIndex
				  (
				    delegate(string       szString    )
				    {
				    	// The predicate reads m_szNowCheckingClassName rather than the parameter,
				    	// so the field must be set before FindIndex runs; matching is exact,
				    	// case-sensitive and ordinal.
				    	return (szString == m_szNowCheckingClassName );
				    }
				    
				  ) >= 0
				)
				{
					blRet = true;
				}
			}
			else
			{
				blRet = true;
			}
			return blRet;
		}

		/// <summary>
		/// ソート
		/// </summary>
		public bool Sort()
		{
			bool            blRet = true;

			try
			{
 				// Sorts with EnumWindowsOneData.CompareTo, which throws when a Name is null; the
 				// exception is swallowed and reported only as false. ValidData is reordered with
 				// Data, so its flags keep lining up with Data by index.
				EnumWindowsOneData[]	atyData  = m_aDataList.ToArray();
				bool[]					ablValid = m_ablValidData.ToArray();
				Array.Sort(atyData, ablValid);
				m_aDataList.Clear();
				m_aDataList.AddRange(atyData);
				m_ablValidData.Clear();
				m_ablValidData.AddRange(ablValid);
			}
			catch
			{
				blRet = false;
			}

			return blRet;
		}
	}
	
	
    //-----------------------------------
    //  Windows API 関連(本来は別途インクルードファイルに記入)
    //-----------------------------------
    //*****
    // enums
    //*****
    [Flags]
    public enum ACCESS_TYPE : int
    {
        DELETE = 65536,
        READ_CONTROL = 131072,
        WRITE_DAC = 262144,
        WRITE_OWNER = 524288,
        SYNCHRONIZE = 1048576,
        STANDARD_RIGHTS_REQUIRED = 983040,
        STANDARD_RIGHTS_READ = 131072,
        STANDARD_RIGHTS_WRITE = 131072,
        STANDARD_RIGHTS_EXECUTE = 131072,
        STANDARD_RIGHTS_ALL = 2031616,
    }

    public enum Modifiers : int
    {
        MOD_ALT = 0b1,
        MOD_CONTROL = 0b10,
        MOD_SHIFT = 0b100,
        MOD_WIN = 0b1000,

        MOD_LEFT = 0x8000,
        MOD_RIGHT = 0x4000,

        MOD_ON_KEYUP = 0x800,
        MOD_IGNORE_ALL_MODIFIER = 0x400,
    }


    // ウィンドウの情報を得る
    // ウィンドウの表示状態
    public enum ShowWindowCommands : int
    {
      SW_HIDE = 0,
      SW_SHOWNORMAL = 1,
      SW_NORMAL = 1,
      SW_SHOWMINIMIZED = 2,
      SW_SHOWMAXIMIZED = 3,
      SW_MAXIMIZE = 3,
      SW_SHOWNOACTIVATE = 4,
      SW_SHOW = 5,
      SW_MINIMIZE = 6,
      SW_SHOWMINNOACTIVE = 7,
      SW_SHOWNA = 8,
      SW_RESTORE = 9,
      SW_SHOWDEFAULT = 10,
      SW_FORCEMINIMIZE = 11,
      /// <summary>
      /// Has the same value as SW_FORCEMINIMIZE and marks the highest command.
      /// </summary>
      SW_MAX = 11,        
    }
    
    // ウィンドウの情報を得る
    public enum WINDOWPLACEMENTFlags : uint
    {
      WPF_SETMINPOSITION = 0x1,
      WPF_RESTORETOMAXIMIZED = 0x2,
    }

    public enum PrivilegeAttributes : uint
    {
        SE_PRIVILEGE_ENABLED_BY_DEFAULT = 0x00000001u,
        SE_PRIVILEGE_ENABLED            = 0x00000002u,
        SE_PRIVILEGE_USED_FOR_ACCESS    = 0x80000000u
    }



    [Flags]
    public enum TOKENSPECIFICACCESSRIGHTS : int
    {
        TOKEN_ASSIGN_PRIMARY = 0x00000001,
        TOKEN_DUPLICATE = 0x0002,
        TOKEN_IMPERSONATE = 0x0004,
        TOKEN_QUERY = 0x0008,
        TOKEN_QUERY_SOURCE = 0x0010,
        TOKEN_ADJUST_PRIVILEGES = 0x0020,
        TOKEN_ADJUST_GROUPS = 0x0040,
        TOKEN_ADJUST_DEFAULT = 0x0080,
        TOKEN_ADJUST_SESSIONID = 0x0100,
        TOKEN_ALL_ACCESS = 0xF01FF,
        TOKEN_READ = 0x20008,
        TOKEN_WRITE = 0x200E0,
        TOKEN_EXECUTE = 0x20000,
    }

    public enum E_RESULT : uint
    {
        /// Not Implemented
        E_NOTIMPL = 0x80004001,

        /// Ran out of memory
        E_OUTOFMEMORY = 0x8007000E,

        /// One or more arguments are invalid
        E_INVALIDARG = 0x80070057,

        /// No such interface supported
        E_NOINTERFACE = 0x80004002,

        /// Invalid pointer
        E_POINTER = 0x80004003,

        /// Invalid handle
        E_HANDLE = 0x80070006,

        /// Operation aborted
        E_ABORT = 0x80004004,

        /// Unspecified error
        E_FAIL = 0x80004005,

        /// General access denied error
        E_ACCESSDENIED = 0x80070005,
    }
    public enum S_RESULT : uint
    {
        S_OK = 0,
        S_FALSE = 1,
    }

    // Pingで使う
    public struct ICMP_ECHO_REPLY
    {
        public uint Address;
        public uint Status;
        public uint RoundTripTime;
        public ushort DataSize;
        public ushort Reserved;
        public uint Data;
        public IP_OPTION_INFORMATION ip_option_info;
    }

    public struct IP_OPTION_INFORMATION
    {
        public byte Ttl;
        public byte Tos;
        public byte Flags;
        public byte OptionsSize;
        public uint OptionsData;
    }



    // Windows API LUID, LUID_AND_ATTRIBUTES, and TOKEN_PRIVILEGES for AdjustTokenPrivileges function.
    public struct LUID
    {
        public uint LowPart;
        public Int32 HighPart;
    };


    public struct LUID_AND_ATTRIBUTES
    {
        public LUID Luid; // specifies the LUID value of the privilege. 
        public PrivilegeAttributes Attributes; // specifies attributes of the privilege. This value must be 0, or one or more of the following values
    }

    public struct POINT
    {
        public Int32 x;
        public Int32 y;
    }

    public struct RECT
    {
        public Int32 left;
        public Int32 top;
        public Int32 right;
        public Int32 bottom;
    }

    public struct TOKEN_PRIVILEGES
    {
        public UInt32 PrivilegeCount;     // specifies the number of entries in the Privileges array. The Privileges array can contain entries even if the PrivilegeCount is 0. 
        /// <summary>
        /// The native structure has a variable-length array; SizeConst 1 fixes the managed layout
        /// to exactly one privilege entry.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
        public LUID_AND_ATTRIBUTES[] Privileges;       // structure containing array of privilege values 
    }

    public struct WINDOWINFO
    {
        /// <summary>
        /// By the Win32 convention for this structure, cbSize must hold the structure size before
        /// it is passed to a native call.
        /// </summary>
        public uint cbSize;
        public RECT rcWindow;
        public RECT rcClient;
        public uint dwStyle;
        public uint dwExStyle;
        public uint dwWindowStatus;
        public uint cxWindowBorders;
        public uint cyWindowBorders;
        public ushort atomWindowType;
        public ushort wCreatorVersion;
    }

    public enum Ancestor : uint
    {
        GA_MIC = 1,
        /// <summary>
        /// Has the same value as GA_MIC; both name the parent query.
        /// </summary>
        GA_PARENT = 1,
        GA_ROOT = 2,
        GA_ROOTOWNER = 3,
        GA_MAC = 4,
    }
    // ウィンドウの場所＋状態
    public struct WINDOWPLACEMENT
    {
      /// <summary>
      /// Must be set to the size of this structure before it is passed to GetWindowPlacement.
      /// </summary>
      public uint               length;
      public WINDOWPLACEMENTFlags flags;
      public ShowWindowCommands showCmd;
      public POINT              ptMinPosition;
      public POINT              ptMaxPosition;
      public RECT               rcNormalPosition;
    }
    
}
