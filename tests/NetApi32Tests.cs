/*
 * Tests the network API wrappers against a share configuration that is written to a temporary file
 * for each test and pointed to by SMB_CONF_PATH. xUnit builds a new instance per test, so the
 * constructor and Dispose create and remove the file around each one. The tests check the
 * configured shares in file order followed by IPC$, server enumeration filtered by type and
 * workgroup, and workstation info with the configured workgroup. They also check that an unknown
 * server or level returns an error code.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using nsCyriVel;
using Xunit;

namespace CyriVel.Tests
{
	public class NetApi32Tests : IDisposable
	{
		private readonly string m_szConfPath = Path.GetTempFileName();
		/// <summary>
		/// The expected name is the host name up to its first dot, upper-cased, so "ws1.lan"
		/// becomes "WS1".
		/// </summary>
		private static readonly string m_szThisComputer = Dns.GetHostName().Split('.')[0].ToUpperInvariant();

		public NetApi32Tests()
		{
			// The file holds a global workgroup and three shares. The comment line sits between
			// sections, and "data" has no comment, so its remark is expected to be empty.
			File.WriteAllText(m_szConfPath,
				"[global]\n\tworkgroup = CYRIGROUP\n\n" +
				"[public]\n\tcomment = Public files\n\tpath = /srv/public\n" +
				"; a comment\n[data]\n\tpath = /srv/data\n" +
				"[laser]\n\tcomment = Laser printer\n\tprintable = yes\n");
			Environment.SetEnvironmentVariable("SMB_CONF_PATH", m_szConfPath);
		}

		public void Dispose()
		{
			// Clearing the variable and deleting the file leave no setting behind for later tests.
			Environment.SetEnvironmentVariable("SMB_CONF_PATH", null);
			File.Delete(m_szConfPath);
		}

		[Fact]
		public void ShareEnumGivesTheConfigSharesThenIpcInOneBuffer()
		{
			IntPtr ipBuffer = IntPtr.Zero;
			uint iRead = 0, iTotal = 0, iResume = 0;
			List<string> aszShares = new List<string>();

			Assert.Equal(NETAPI32.NERR_Success, NETAPI32.NetShareEnum(null, 1, ref ipBuffer, NETAPI32.MAX_PREFERRED_LENGTH, ref iRead, ref iTotal, ref iResume));
			// Four entries: the three sections other than global, plus IPC$. With
			// MAX_PREFERRED_LENGTH, read equals total, so nothing is left to resume.
			Assert.Equal(4u, iRead);
			Assert.Equal(iRead, iTotal);
			for ( int i = 0; i < iRead; i++ )
			{
				NETAPI32.SHARE_INFO_1 tyShare = (NETAPI32.SHARE_INFO_1)Marshal.PtrToStructure(ipBuffer + i * Marshal.SizeOf(typeof(NETAPI32.SHARE_INFO_1)), typeof(NETAPI32.SHARE_INFO_1));
				aszShares.Add(tyShare.shi1_netname + "|" + (uint)tyShare.shi1_type + "|" + tyShare.shi1_remark);
			}
			// The IPC$ entry's type is two flags combined with a bitwise OR.
			Assert.Equal(new[] {
				"public|" + NETAPI32.STYPE_DISKTREE + "|Public files",
				"data|" + NETAPI32.STYPE_DISKTREE + "|",
				"laser|" + NETAPI32.STYPE_PRINTQ + "|Laser printer",
				"IPC$|" + (NETAPI32.STYPE_IPC | NETAPI32.STYPE_SPECIAL) + "|IPC Service",
			}, aszShares);

			// The buffer is freed once; after that it is no longer one that was handed out.
			Assert.Equal(NETAPI32.NERR_Success, NETAPI32.NetApiBufferFree(ipBuffer));
			Assert.Equal((ushort)87, NETAPI32.NetApiBufferFree(ipBuffer));
		}

		[Fact]
		public void ServerEnumListsThisMachineOnlyForItsTypesAndWorkgroup()
		{
			IntPtr ipBuffer;
			uint iRead, iTotal, iResume = 0;

			// The workgroup is passed in lower case and still matches CYRIGROUP.
			Assert.Equal(NETAPI32.NERR_Success, NETAPI32.NetServerEnum(null, 101, out ipBuffer, NETAPI32.MAX_PREFERRED_LENGTH, out iRead, out iTotal, NETAPI32.ESERVERTYPE.SV_TYPE_SERVER, new StringBuilder("cyrigroup"), ref iResume));
			Assert.Equal(1u, iRead);
			NETAPI32.SERVER_INFO_101 tyServer = (NETAPI32.SERVER_INFO_101)Marshal.PtrToStructure(ipBuffer, typeof(NETAPI32.SERVER_INFO_101));
			Assert.Equal(m_szThisComputer, tyServer.sv101_name);
			Assert.Equal(500u, tyServer.sv101_platform_id);
			Assert.NotEqual(0u, tyServer.sv101_type & (uint)NETAPI32.ESERVERTYPE.SV_TYPE_SERVER);
			Assert.Equal(NETAPI32.NERR_Success, NETAPI32.NetApiBufferFree(ipBuffer));

			// An unmatched server type returns success with zero entries rather than an error.
			Assert.Equal(NETAPI32.NERR_Success, NETAPI32.NetServerEnum(null, 101, out ipBuffer, NETAPI32.MAX_PREFERRED_LENGTH, out iRead, out iTotal, NETAPI32.ESERVERTYPE.SV_TYPE_SQLSERVER, null, ref iResume));
			Assert.Equal(0u, iRead);
			// A workgroup other than the configured one likewise yields success with zero entries.
			Assert.Equal(NETAPI32.NERR_Success, NETAPI32.NetServerEnum(null, 101, out ipBuffer, NETAPI32.MAX_PREFERRED_LENGTH, out iRead, out iTotal, NETAPI32.ESERVERTYPE.SV_TYPE_ALL, new StringBuilder("OTHERGROUP"), ref iResume));
			Assert.Equal(0u, iRead);
		}

		[Fact]
		public void WkstaGetInfoGivesThisHostAndWorkgroup()
		{
			IntPtr ipBuffer;

			Assert.Equal(NETAPI32.NERR_Success, NETAPI32.NetWkstaGetInfo(null, 100, out ipBuffer));
			NETAPI32.WKSTA_INFO_100 tyInfo = (NETAPI32.WKSTA_INFO_100)Marshal.PtrToStructure(ipBuffer, typeof(NETAPI32.WKSTA_INFO_100));
			Assert.Equal(500u, tyInfo.wki100_platform_id);
			Assert.Equal(m_szThisComputer, tyInfo.wki100_computername);
			Assert.Equal("CYRIGROUP", tyInfo.wki100_langroup);
			// Only the major version is compared with the running operating system.
			Assert.Equal(Environment.OSVersion.Version.Major, (int)tyInfo.wki100_ver_major);
			Assert.Equal(NETAPI32.NERR_Success, NETAPI32.NetApiBufferFree(ipBuffer));
		}

		[Fact]
		public void UnknownServerAndLevelAreRefused()
		{
			IntPtr ipBuffer;

			Assert.Equal((ushort)53, NETAPI32.NetWkstaGetInfo(new StringBuilder(@"\\no-such-server"), 100, out ipBuffer));
			// On failure the out buffer stays zero, so there is nothing to free.
			Assert.Equal(IntPtr.Zero, ipBuffer);
			// The server here is this host by name, so the refusal comes from level 102 rather
			// than from the server.
			Assert.Equal((ushort)124, NETAPI32.NetWkstaGetInfo(new StringBuilder(@"\\" + Dns.GetHostName()), 102, out ipBuffer));
		}
	}
}
