/*
 * Integration tests that show real Forms, enumerate the live windows and look entries up by title,
 * so they need a display. They check the reported rectangle, show state and root owner for an
 * owner and owned pair. They also check that a hidden window is listed only when
 * IgnoreInvisibleWindow is off, and that a class-name filter restricts the list.
 */
using System.Drawing;
using System.Windows.Forms;
using nsCyriVel;
using Xunit;

namespace CyriVel.Tests
{
	public class EnumWindowsTests
	{
		private static Form ShowForm(string szTitle, Form tyOwner, Rectangle tyBounds)
		{
			Form tyForm = new Form { Text = szTitle, Owner = tyOwner, StartPosition = FormStartPosition.Manual, Bounds = tyBounds };
			tyForm.Show();
			// Lets the shown Form finish creation before the caller enumerates.
			Application.DoEvents();
			return tyForm;
		}

		private static EnumWindowsOneData Find(EnumWindows tyEnum, string szTitle)
		{
			// Titles are compared exactly; the result is null when no entry matches.
			return tyEnum.Data.Find(x => x.Name == szTitle);
		}

		[Fact]
		public void ListsShownFormsWithTitlesRectanglesAndRootOwner()
		{
			using ( Form tyOwner = ShowForm("CyriVel owner", null, new Rectangle(40, 30, 320, 200)) )
			using ( Form tyOwned = ShowForm("日本語のウィンドウ", tyOwner, new Rectangle(400, 250, 300, 180)) )
			{
				EnumWindows tyEnum = new EnumWindows();

				Assert.True(tyEnum.RunEnumWindows());
				EnumWindowsOneData tyOwnerData = Find(tyEnum, "CyriVel owner");
				// The Japanese title checks that names come back intact through the Unicode
				// window-text calls.
				EnumWindowsOneData tyOwnedData = Find(tyEnum, "日本語のウィンドウ");
				Assert.NotNull(tyOwnerData);
				Assert.NotNull(tyOwnedData);
				// With no window manager on the display, the X window is the Form's client area.
				Assert.Equal(tyOwner.RectangleToScreen(tyOwner.ClientRectangle), new Rectangle(tyOwnerData.Left, tyOwnerData.Top, tyOwnerData.Width, tyOwnerData.Height));
				Assert.Equal(tyOwned.RectangleToScreen(tyOwned.ClientRectangle), new Rectangle(tyOwnedData.Left, tyOwnedData.Top, tyOwnedData.Width, tyOwnedData.Height));
				Assert.Equal(ShowWindowCommands.SW_SHOWNORMAL, tyOwnedData.ShowCmd);
				// A window with no owner is its own root owner, while the owned Form reports the
				// owner's handle.
				Assert.Equal(tyOwnerData.WindowHandle, tyOwnerData.ParentWindowHandle);
				Assert.Equal(tyOwnerData.WindowHandle, tyOwnedData.ParentWindowHandle);
			}
		}

		[Fact]
		public void HiddenWindowIsListedOnlyWhenNotIgnored()
		{
			using ( Form tyHidden = new Form { Text = "CyriVel hidden" } )
			{
				// Reading Handle creates the window without showing it, so it exists but is
				// invisible.
				Assert.NotEqual(System.IntPtr.Zero, tyHidden.Handle);
				EnumWindows tyEnum = new EnumWindows();

				Assert.True(tyEnum.RunEnumWindows());
				Assert.Null(Find(tyEnum, "CyriVel hidden"));

				// The list is emptied before the second run, so the lookup reflects only that run.
				tyEnum.ClearData();
				tyEnum.IgnoreInvisibleWindow = false;
				Assert.True(tyEnum.RunEnumWindows());
				Assert.NotNull(Find(tyEnum, "CyriVel hidden"));
			}
		}

		[Fact]
		public void ClassFilterListsOnlyTheGivenClassNames()
		{
			using ( Form tyForm = ShowForm("CyriVel filtered", null, new Rectangle(10, 10, 200, 100)) )
			{
				EnumWindows tyEnum = new EnumWindows();
				tyEnum.ValidClassNameList.Add("NoSuchClass");
				Assert.True(tyEnum.RunEnumWindows());
				// No window has this class, so the run succeeds with an empty list.
				Assert.Equal(0, tyEnum.DataCount);

				tyEnum.ValidClassNameList[0] = "";
				Assert.True(tyEnum.RunEnumWindows());
				Assert.NotNull(Find(tyEnum, "CyriVel filtered"));
			}
		}
	}
}
