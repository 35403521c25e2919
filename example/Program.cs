/*
 * Opens one shown Form per command-line title, then runs the library against them and writes
 * everything to the console. It enumerates and sorts the top-level windows and prints each entry,
 * subclasses the first Form to log message numbers while it is resized, creates a hidden
 * handle-only window, and prints workstation, share and server listings from the network API. The
 * Forms must be shown and the queue pumped with Application.DoEvents before enumeration, so that
 * their windows exist and are visible when listed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using nsCyriVel;

namespace nsCyriVelExample
{
	/// <summary>
	/// CyriVel の使用例: ウィンドウの列挙、メッセージ、NetApi
	/// </summary>
	public static class Program
	{
		[STAThread]
		public static void Main(string[] aszArgs)
		{
			List<Form> aForms = new List<Form>();

			// With no titles there is no first Form to own the others or to subclass later, so the
			// program stops after printing the usage line.
			if ( aszArgs.Length == 0 )
			{
				Console.WriteLine("usage: CyriVel.Example TITLE [TITLE ...]  (one shown Form per title, the second and later owned by the first)");
				return;
			}

			// 引数ごとにウィンドウを開く
			for ( int i = 0; i < aszArgs.Length; i++ )
			{
				// Each Form is offset 60 pixels diagonally from the one before it, so the third (i
				// = 2) is placed at 160,160 with size 320x200. Manual start position makes the
				// Bounds location take effect.
				Form tyForm = new Form { Text = aszArgs[i], StartPosition = FormStartPosition.Manual, Bounds = new Rectangle(40 + 60 * i, 40 + 60 * i, 320, 200) };
				if ( i > 0 )
					tyForm.Owner = aForms[0];
				tyForm.Show();
				aForms.Add(tyForm);
			}
			// Dispatches pending messages so the new windows are fully created and shown before
			// they are enumerated.
			Application.DoEvents();

			// ウィンドウの列挙
			EnumWindows tyEnum = new EnumWindows();
			// Sort runs only if enumeration succeeded, because of short-circuit evaluation. On
			// failure the error is printed, and whatever was collected is still listed below.
			if ( ! tyEnum.RunEnumWindows() || ! tyEnum.Sort() )
				Console.WriteLine("EnumWindows failed: " + tyEnum.ErrorMessage);
			Console.WriteLine("Windows ({0}):", tyEnum.DataCount);
			// Handles are cast to long so that the X format prints them in hexadecimal.
			foreach ( EnumWindowsOneData tyData in tyEnum.Data )
				Console.WriteLine("  \"{0}\" class \"{1}\" handle 0x{2:X} root owner 0x{3:X} at {4},{5} size {6}x{7} {8}",
					tyData.Name, tyData.ClassName, (long)tyData.WindowHandle, (long)tyData.ParentWindowHandle,
					tyData.Left, tyData.Top, tyData.Width, tyData.Height, tyData.ShowCmd);

			// 最初のウィンドウのメッセージ
			List<string> aszMessages = new List<string>();
			NativeWindowWithMessages tyWindow = new NativeWindowWithMessages();
			// The handler records each message number as four hex digits and does not set Handled.
			tyWindow.ProcessMessage += (object Sender, ref Message msg, ref bool Handled) => aszMessages.Add("0x" + msg.Msg.ToString("X4"));
			tyWindow.AssignHandle(aForms[0].Handle);
			// The resize happens while the Form is subclassed, so the messages it causes are
			// recorded. DoEvents dispatches any queued ones before the handle is released.
			aForms[0].Size = new Size(480, 300);
			Application.DoEvents();
			// Released before printing, so later messages to the Form, including those from Close,
			// are not logged.
			tyWindow.ReleaseHandle();
			Console.WriteLine("Messages seen when \"{0}\" was resized: {1}", aForms[0].Text, string.Join(" ", aszMessages));

			// 名前がないウィンドウ (Dispose is left out: under Mono it throws, see README)
			DummyWindowWithMessages tyDummy = new DummyWindowWithMessages();
			Console.WriteLine("DummyWindowWithMessages handle: 0x{0:X}", (long)tyDummy.Handle);

			PrintNetApi();

			foreach ( Form tyForm in aForms )
				tyForm.Close();
		}

		/// <summary>
		/// NetApi の結果を表示する
		/// </summary>
		private static void PrintNetApi()
		{
			// ipBuffer is reused by every call. Each successful result is freed with
			// NetApiBufferFree before the next call overwrites the pointer.
			IntPtr ipBuffer = IntPtr.Zero;
			uint iRead = 0, iTotal = 0, iResume = 0;
			ushort iError;

			// Level 100 selects the WKSTA_INFO_100 layout, and a null server name queries the
			// local machine.
			iError = NETAPI32.NetWkstaGetInfo(null, 100, out ipBuffer);
			if ( iError == NETAPI32.NERR_Success )
			{
				NETAPI32.WKSTA_INFO_100 tyInfo = (NETAPI32.WKSTA_INFO_100)Marshal.PtrToStructure(ipBuffer, typeof(NETAPI32.WKSTA_INFO_100));
				Console.WriteLine("Workstation: {0}, workgroup {1}, version {2}.{3}, platform {4}",
					tyInfo.wki100_computername, tyInfo.wki100_langroup, tyInfo.wki100_ver_major, tyInfo.wki100_ver_minor, tyInfo.wki100_platform_id);
				NETAPI32.NetApiBufferFree(ipBuffer);
			}

			// MAX_PREFERRED_LENGTH asks for every entry in one buffer. iRead then gives the number
			// of structures laid out back to back.
			iError = NETAPI32.NetShareEnum(null, 1, ref ipBuffer, NETAPI32.MAX_PREFERRED_LENGTH, ref iRead, ref iTotal, ref iResume);
			if ( iError == NETAPI32.NERR_Success )
			{
				Console.WriteLine("Shares ({0}):", iRead);
				for ( int i = 0; i < iRead; i++ )
				{
					// Entry i starts i structure sizes past the buffer start, so the third entry
					// (i = 2) begins 2 * SizeOf bytes in.
					NETAPI32.SHARE_INFO_1 tyShare = (NETAPI32.SHARE_INFO_1)Marshal.PtrToStructure(ipBuffer + i * Marshal.SizeOf(typeof(NETAPI32.SHARE_INFO_1)), typeof(NETAPI32.SHARE_INFO_1));
					Console.WriteLine("  {0} type 0x{1:X} \"{2}\"", tyShare.shi1_netname, (uint)tyShare.shi1_type, tyShare.shi1_remark);
				}
				NETAPI32.NetApiBufferFree(ipBuffer);
			}

			iError = NETAPI32.NetServerEnum(null, 101, out ipBuffer, NETAPI32.MAX_PREFERRED_LENGTH, out iRead, out iTotal, NETAPI32.ESERVERTYPE.SV_TYPE_ALL, null, ref iResume);
			if ( iError == NETAPI32.NERR_Success )
			{
				Console.WriteLine("Servers ({0}):", iRead);
				for ( int i = 0; i < iRead; i++ )
				{
					NETAPI32.SERVER_INFO_101 tyServer = (NETAPI32.SERVER_INFO_101)Marshal.PtrToStructure(ipBuffer + i * Marshal.SizeOf(typeof(NETAPI32.SERVER_INFO_101)), typeof(NETAPI32.SERVER_INFO_101));
					Console.WriteLine("  {0} type 0x{1:X} version {2}.{3} \"{4}\"", tyServer.sv101_name, tyServer.sv101_type, tyServer.sv101_version_major, tyServer.sv101_version_minor, tyServer.sv101_comment);
				}
				NETAPI32.NetApiBufferFree(ipBuffer);
			}

			// Only the returned code is printed for this call; the buffer is neither read nor
			// freed.
			iError = NETAPI32.NetShareEnum(new StringBuilder(@"\\no-such-server"), 1, ref ipBuffer, NETAPI32.MAX_PREFERRED_LENGTH, ref iRead, ref iTotal, ref iResume);
			Console.WriteLine(@"NetShareEnum on \\no-such-server: error {0}", iError);
		}
	}
}
