/*
 * Tests the message-window classes. A handle-only dummy window is created hidden, a subclassed
 * Form raises ProcessMessage for messages caused by a resize, and Handled decides whether default
 * processing overwrites a handler's result. MessageProbe exposes the protected WndProc, so a
 * message can be dispatched synchronously and its Result read back.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using nsCyriVel;
using Xunit;

namespace CyriVel.Tests
{
	public class MessageWindowTests
	{
		private const int WM_GETTEXTLENGTH = 0x000E;
		private const int WM_WINDOWPOSCHANGED = 0x0047;

		/// <summary>
		/// A subclass, as a caller writes one, that hands a message to WndProc.
		/// </summary>
		private class MessageProbe : NativeWindowWithMessages
		{
			public Message Send(Message m)
			{
				// m is passed by reference, so the Result set during processing is what Send
				// returns.
				WndProc(ref m);
				return m;
			}
		}

		[Fact]
		public void DummyWindowGetsAHiddenHandle()
		{
			// Dispose is not called: under Mono 6.8 DestroyHandle throws (see README).
			DummyWindowWithMessages tyDummy = new DummyWindowWithMessages();

			Assert.NotEqual(IntPtr.Zero, tyDummy.Handle);
			Assert.False(USER32.IsWindowVisible(tyDummy.Handle));
		}

		[Fact]
		public void AssignedFormRaisesProcessMessageWhenResized()
		{
			using ( Form tyForm = new Form { Text = "CyriVel messages" } )
			{
				List<int> aiSeen = new List<int>();
				NativeWindowWithMessages tyWindow = new NativeWindowWithMessages();
				tyWindow.ProcessMessage += (object Sender, ref Message msg, ref bool Handled) => aiSeen.Add(msg.Msg);
				tyForm.Show();
				Application.DoEvents();
				// The handler is attached only after Show and DoEvents, so creation messages are
				// not recorded and the resize produces the position-changed message.
				tyWindow.AssignHandle(tyForm.Handle);

				tyForm.Size = new Size(420, 260);
				Application.DoEvents();
				tyWindow.ReleaseHandle();

				Assert.Contains(WM_WINDOWPOSCHANGED, aiSeen);
			}
		}

		[Fact]
		public void HandledKeepsTheBaseHandlerFromRunning()
		{
			MessageProbe tyProbe = new MessageProbe();
			bool blHandled = true;
			// The probe subclasses a fresh hidden dummy window, which gives it a real handle to
			// dispatch to.
			tyProbe.AssignHandle(new DummyWindowWithMessages().Handle);
			tyProbe.ProcessMessage += (object Sender, ref Message msg, ref bool Handled) => { msg.Result = (IntPtr)42; Handled = blHandled; };

			// With Handled true, the handler's 42 survives. With Handled false, default processing
			// runs and sets the result to zero for this untitled window.
			Assert.Equal((IntPtr)42, tyProbe.Send(Message.Create(tyProbe.Handle, WM_GETTEXTLENGTH, IntPtr.Zero, IntPtr.Zero)).Result);
			blHandled = false;
			Assert.Equal(IntPtr.Zero, tyProbe.Send(Message.Create(tyProbe.Handle, WM_GETTEXTLENGTH, IntPtr.Zero, IntPtr.Zero)).Result);
		}
	}
}
