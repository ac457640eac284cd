/*
 * Exercises the serial exchange of Threads.intCOM_thread against the recorder simulator that
 * RecorderFixture shares with the whole class. Each test opens a new COM_port on the fixture's
 * port name and installs it as the static Threads.intCOM_thread.Port, so every read and write in
 * the test goes through that port. Dispose detaches the port and closes it. Error text is checked
 * in MainForm.MForm.InfoLabel, which is why those tests ask OpenPort for a form.
 */
using System;
using SELVETIX.Variables;
using Xunit;

namespace SELVETIX.Tests
{
	// Обмен Threads.intCOM_thread через COM_port с имитатором регистратора
	public class ComPortTests : IClassFixture<RecorderFixture>, IDisposable
	{
		private readonly RecorderFixture rec;
		/// <summary>
		/// Every request starts with a colon and the simulator's address, e.g. ":1" when Address is
		/// 1.
		/// </summary>
		private readonly string adr = ":" + RecorderFixture.Address;
		private COM_port port;

		public ComPortTests( RecorderFixture rec )
		{
			this.rec = rec;
		}

		// needForm: ошибки обмена уходят в MainForm.MForm, а его DeviceVariables
		// при создании подменяет Threads.intCOM_thread.Port, поэтому форма создаётся раньше
		private COM_port OpenPort( bool needForm )
		{
			if( needForm && (MainForm.MForm == null || MainForm.MForm.IsDisposed) )
				new MainForm();
			port = new COM_port();
			// The port opens at 115200 baud with 1000 as the last argument; the test fails at once
			// if the fixture port cannot be opened.
			Assert.True( port.Open( rec.PortName, 115200, 1000 ) );
			Threads.intCOM_thread.Port = port;
			return port;
		}

		public void Dispose()
		{
			// The static Port is detached before the close so no later test reaches a closed port
			// through Threads.intCOM_thread.
			Threads.intCOM_thread.Port = null;
			if( port != null )
				port.Close();
		}

		[Fact]
		public unsafe void ValuesWrittenAreReadBack()
		{
			COM_port p = OpenPort( false );
			string s = "";
			int i = 0;
			double d = 0;
			Assert.True( Threads.intCOM_thread.WriteParameters( adr + ";38;000000;01;" ) );

			byte b = 0xA5;
			// HexToStr turns the raw bytes at the pointer into request text; the ushort and the
			// float below are passed through a byte pointer to their address with lengths 2 and 4.
			p.HexToStr( &b, ref s, 1 );
			Assert.True( Threads.intCOM_thread.WriteParameters( adr + ";38;010006;" + s + ";" ) );
			// Whole numbers come back in i and floating values in d, which is why the float check
			// reads d.
			Assert.True( Threads.intCOM_thread.ReadParameters( adr + ";37;010006;", ref i, ref d ) );
			Assert.Equal( 0xA5, i );

			ushort w = 0xBEEF;
			p.HexToStr( (byte*)&w, ref s, 2 );
			Assert.True( Threads.intCOM_thread.WriteParameters( adr + ";38;01000A;" + s + ";" ) );
			Assert.True( Threads.intCOM_thread.ReadParameters( adr + ";37;01000A;", ref i, ref d ) );
			Assert.Equal( 0xBEEF, i );

			float f = -12.25f;
			p.HexToStr( (byte*)&f, ref s, 4 );
			Assert.True( Threads.intCOM_thread.WriteParameters( adr + ";38;010007;" + s + ";" ) );
			Assert.True( Threads.intCOM_thread.ReadParameters( adr + ";37;010007;", ref i, ref d ) );
			Assert.Equal( -12.25, d );

			Assert.True( Threads.intCOM_thread.WriteParameters( adr + ";38;010001;Давление пара;" ) );
			Assert.Equal( "Давление пара", Threads.intCOM_thread.ReadStrParameters( adr + ";37;010001;" ) );
		}

		[Fact]
		public void ReadWithoutAnswerFailsAndReportsError()
		{
			OpenPort( true );
			int i = 0;
			double d = 0;
			// прибор с другим адресом на линии не отвечает
			Assert.False( Threads.intCOM_thread.ReadParameters( ":" + (RecorderFixture.Address + 1) + ";37;010001;", ref i, ref d ) );
			Assert.Contains( "Нет ответа от прибора", MainForm.MForm.InfoLabel.Text );
		}

		[Fact]
		public void ErrorReplyFailsWrite()
		{
			OpenPort( true );
			Assert.True( Threads.intCOM_thread.WriteParameters( adr + ";38;000000;04;" ) );
			// имя пользователя в recorder.dat только для чтения: прибор отвечает $4
			Assert.False( Threads.intCOM_thread.WriteParameters( adr + ";38;010001;Гость;" ) );
			Assert.Contains( "$4", MainForm.MForm.InfoLabel.Text );
		}
	}
}
