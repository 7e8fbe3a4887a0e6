/*
 * Runs a line-based TCP debug console on its own thread, through which a local client pauses and
 * steps rendering at checkpoints. The listener thread serves one client at a time: it reads
 * commands, splits them into a word and a parameter, and changes a run mode shared under _mutex.
 * Render threads call CheckPoint, which reads that mode and the "path#line" breakpoint table. When
 * the mode calls for a pause, CheckPoint reports the position to the client and polls until a
 * command moves the mode off stop. Instance creates the single object and starts the thread only
 * when the debugger is enabled; Context must be set for evaluate to work.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.IO;

using Valdera.Kernel.Core;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Meta;

using Valdaza.Kernel.Core.Render;
using Valdaza.Kernel.Tools.Config;
using Valdaza.Kernel.Tools.Error;

namespace Valdaza.Kernel.Core.Debuger
{
public sealed class Debug : UbiThread
{
  /// <summary>
  /// Private so that Instance is the only way to build it. The mutex and breakpoint table are
  /// created here, before the thread starts, because both the listener thread and render threads
  /// use them.
  /// </summary>
  private Debug() : base( "Valdaza Debuger" )
  {
    _mutex = new Object();
    _breakPoint = new UbiHashtable();
  }


  /// <summary>
  /// Supplies the compile and evaluation contexts for the evaluate command. While it is null,
  /// evaluate only replies with a refusal.
  /// </summary>
  public RenderingContext Context
  {
    set
    {
      _context = value;
    }
  }



  public override void Run()
  {
    // Recorded so that CheckPoint ignores calls made on this thread. Evaluating an expression runs
    // here, and parking this thread would leave no thread to read the command that resumes it.
    _debugThread = this;
    _initSocket();
    _waitConnection();
  }
  private void _initSocket()
  {
    // Binds to loopback only, on the fixed port, so only local processes can connect.
    _listener = new TcpListener( IPAddress.Loopback, _port );
  }

  private void _waitConnection()
  {
    try
    {
      _listener.Start();

      // AcceptTcpClient is called again only after _debugSession returns, so a second client waits
      // until the first one detaches or drops.
      while ( true )
      {
        TcpClient client = _listener.AcceptTcpClient();
        _debugSession( client );
      }
    }
    catch ( System.IO.IOException ex )
    {
      // Only IOException is translated into an engine error here.
      throw ErrorHelper.GetValdazaError( ex, Globalization.EngineLocalizedStringsBase.ERR_INT_DEBUG );
    }
  }
  private void _debugSession( TcpClient client )
  {
    try
    {
      // Kept in fields because render threads also write to this client through _sendToClient.
      _stream = client.GetStream();
      _writer = new StreamWriter( _stream );
      _reader = new StreamReader( _stream );
      _sendToClient( _RESP_WELCOME_BANNER );
      _sendToClient( _RESP_RET2 );
      // Sets the mode to debug, so breakpoints take effect as soon as a client connects.
      _startSession();

      // Built once per session from the evaluation context current at connect time, or from null
      // when there is no context yet, and disposed when the session loop ends.
      using ( SbfContext sbfCx = SbfContext.FromExpressionContext( _context == null ? null : _context.EvalContext ) )
      {
        var queryContext = sbfCx.QueryContext;
        while ( _isSessionStart() )
        {
          _sendToClient( "prompt > " );
          _sendToClient( _RESP_RET );
          string st = _reader.ReadLine();
          UbiLog.Debug( "receive command : " + st );
          // A null line means the client closed the stream. Stopping the session sets the mode to
          // normal, which releases any parked render thread and ends the loop.
          if ( st == null )
          {
            _stopSession();
            continue;
          }
          if ( st.Length == 0 )
          {
            continue;
          }
          string param = null;
          // Splits at the first space. For example, "addbreak page.vt 12" gives st "addbreak" and
          // param "page.vt 12"; a line with no space leaves param null.
          int index = st.IndexOf( ' ' );
          if ( index >= 0 )
          {
            param = UbiString.SubString( st, index + 1 );
            st = UbiString.SubString( st, 0, index );
          }
          Console.Error.WriteLine( "commande : " + st );
          Console.Error.WriteLine( "param    : " + param );
          // Each command is matched case-sensitively, by its full word or by its one-letter form.
          if ( st.Equals( _REQ_VERSION, StringComparison.Ordinal ) || st.Equals( _REQ_VERSION_S, StringComparison.Ordinal ) )
          {
            _sendToClient( _RESP_VERSION );
            _sendToClient( _RESP_RET2 );
          }
          else if ( st.Equals( _REQ_DETTACH, StringComparison.Ordinal ) || st.Equals( _REQ_DETTACH_S, StringComparison.Ordinal ) )
          {
            _sendToClient( _RESP_DETTACH );
            _sendToClient( _RESP_RET2 );
            _stopSession();
          }
          else if ( st.Equals( _REQ_STEPINTO, StringComparison.Ordinal ) || st.Equals( _REQ_STEPINTO_S, StringComparison.Ordinal ) )
          {
            // Step and break commands only store a mode. A render thread parked in CheckPoint sees
            // the change at its next poll, resumes, and pauses again at the next checkpoint it
            // reaches.
            _run( _RT_STEPINTO );
          }
          else if ( st.Equals( _REQ_STEPOVER, StringComparison.Ordinal ) || st.Equals( _REQ_STEPOVER_S, StringComparison.Ordinal ) )
          {
            _run( _RT_STEPOVER );
          }
          else if ( st.Equals( _REQ_BRK, StringComparison.Ordinal ) || st.Equals( _REQ_BRK_S, StringComparison.Ordinal ) )
          {
            _run( _RT_BREAK );
          }
          else if ( st.Equals( _REQ_RUN, StringComparison.Ordinal ) || st.Equals( _REQ_RUN_S, StringComparison.Ordinal ) )
          {
            _sendToClient( _RESP_RUN );
            _sendToClient( _RESP_RET2 );
            // Debug mode resumes rendering, which then stops only at a registered breakpoint.
            _run( _RT_DEBUG );
          }
          else if ( st.Equals( _REQ_ADDBRK, StringComparison.Ordinal ) || st.Equals( _REQ_ADDBRK_S, StringComparison.Ordinal ) )
          {
            _addBkr( param );
          }
          else if ( st.Equals( _REQ_EVALUATE, StringComparison.Ordinal ) || st.Equals( _REQ_EVALUATE_S, StringComparison.Ordinal ) )
          {
            if ( _context == null )
            {
              _sendToClient( "sorry, but there is not evaluation context so far, try later" );
            }
            else
            {
              try
              {
                // Compiles the parameter text and evaluates it with the session's SbfContext
                // against the current this-object. Any exception is sent to the client as text, so
                // the session continues.
                Object evalResult = _context.CompileContext.Compile( param ).GetValue( sbfCx, _context.EvalContext.ThisObj);
                if ( evalResult != null )
                {
                  _sendToClient( "result ( " + param + " )= " + evalResult );
                }
                else
                {
                  _sendToClient( "result ( " + param + " )= " + "" );
                }
              }
              catch ( Exception ex )
              {
                _sendToClient( "result ( " + param + " )= exception :" + ex );
              }
            }
            _sendToClient( _RESP_RET );
          }
          else if ( st.Equals( _REQ_HELP ) )
          {
            // Help and mode are matched only by their full word.
            _displayHelp();
          }
          else if ( st.Equals( _REQ_MODE ) )
          {
            // Plugin mode changes the field separator in break reports from a space to a
            // semicolon. No command switches back to user mode.
            _outputMode = _MODE_PLUGIN;
          }
          else
          {
            _sendToClient( _RESP_UNKNOWN );
            _sendToClient( _RESP_RET2 );
          }
        }
      }
      // Reached after a detach or after the client closes its side.
      _writer.Close();
      _reader.Close();
    }
    catch ( System.IO.IOException )
    {
      // A socket I/O failure ends the session with mode normal, and control returns to the accept
      // loop.
      _stopSession();
    }
  }

  public void CheckPoint( int ckType, Object obj, ValdazaFilePosition filePosition )
  {
    if ( !ValdazaEnvironment.DebugerEnabled )
    {
      return;
    }
    if ( filePosition == null )
    {
      return;
    }
    // Unpacks the position into the overload below; calls without a position are ignored.
    CheckPoint( ckType, obj, filePosition.LineNumber, filePosition.CharNumber, filePosition.Source, filePosition.Sourcestring );
  }

  public void CheckPoint( int ckType, object obj, int lineNumber, int charNumber, string sourcePath, string sourceCode )
  {
    if ( !_sessionStart )
    {
      return;
    }
    // The mode is read once here and re-read after the decision below, because only a mode of stop
    // parks this thread.
    int runMode = _getRunMode();

    if ( _debugThread.IsCurrent )
    {
      // coucou c'est moi.
      return;
    }
    if ( runMode != _RT_NORMAL )
    {
      if ( runMode == _RT_STEPINTO )
      {
        _stop();
      }
      else if ( _runMode == _RT_STEPOVER )
      {
        _stop();
      }
      else if ( _runMode == _RT_BREAK )
      {
        _stop();
      }
      else if ( runMode == _RT_DEBUG )
      {
        string key = sourcePath + "#" + lineNumber;
        Object keytmp;
        lock ( _mutex )
        {
          keytmp = _breakPoint[key];
        }
        if ( keytmp != null )
        {
          _stop();
        }
      }
    }
    if ( _getRunMode() != _RT_STOP )
    {
      // not stopped here: the client hears of the render only where it breaks.
      return;
    }

    _sendToClient( _RESP_RET );
    String sep = " ";
    if ( _outputMode == _MODE_PLUGIN )
    {
      sep = ";";
    }
    // ckType is one of the CK_ codes. For example, a user-mode report reads "Break:5 <type> 12 3
    // page.vt <code>".
    _sendToClient( _RESP_BREAK + ckType + sep + obj.GetType().Name + sep + lineNumber + sep + charNumber + sep + sourcePath + sep + sourceCode );
    _sendToClient( _RESP_RET2 );
    _sendToClient( "prompt > " );
    _sendToClient( _RESP_RET );

    // Polls every 500 ms. Any command that changes the mode releases every render thread parked
    // here, because they all wait on the same field.
    while ( _getRunMode() == _RT_STOP )
    {
      // Wait new command.
      UbiCore.Sleep( 500 );
    }
  }
  private void _run( int runType )
  {
    lock ( _mutex )
    {
      _runMode = runType;
    }
  }
  private void _stop()
  {
    lock ( _mutex )
    {
      _runMode = _RT_STOP;
    }
  }
  private void _addBkr( string param )
  {
    // The text after the first space is stored as the line without parsing. It therefore matches
    // only when it equals the decimal line number exactly, and the filename must equal sourcePath
    // exactly. Adding the same pair again just overwrites the entry.
    int separatorIndex = param == null ? -1 : param.IndexOf( ' ' );
    if ( separatorIndex < 0 )
    {
      _sendToClient( "breakpoint is invalide, must be of form : break filename line" + _RESP_RET );
      return;
    }
    String filename = UbiString.SubString( param, 0, separatorIndex );
    String line = UbiString.SubString( param, separatorIndex + 1 );
    String brk = filename + "#" + line;
    lock ( _mutex )
    {
      _breakPoint[brk] = UbiBoolean.True;
    }
    _sendToClient( "addBreakpoint : " + brk + _RESP_RET2 );
  }
  private int _getRunMode()
  {
    lock ( _mutex )
    {
      return _runMode;
    }
  }

  private void _startSession()
  {
    // The mode and the session flag change under one lock. _run takes the same lock again, which
    // is allowed because Monitor locks are reentrant.
    lock ( _mutex )
    {
      _run( _RT_DEBUG );
      _sessionStart = true;
    }
  }
  private void _stopSession()
  {
    lock ( _mutex )
    {
      _run( _RT_NORMAL );
      _sessionStart = false;
    }
  }
  private bool _isSessionStart()
  {
    lock ( _mutex )
    {
      return _sessionStart;
    }
  }
  private void _sendToClient( string st )
  {
    // The lock serializes writes from the listener thread and render threads. Flushing each write
    // lets the client see a prompt before it blocks reading.
    lock ( _mutex )
    {
      _writer.Write( st );
      _writer.Flush();
    }
  }

  public static Debug Instance
  {
    get
    {
      // Created lazily. When the debugger is disabled no listener runs and no session ever starts,
      // so CheckPoint returns at once.
      if ( _debug == null )
      {
        _debug = new Debug();
        if ( ValdazaEnvironment.DebugerEnabled )
        {
          _debug.Start();
        }
      }
      return _debug;
    }
  }

  private void _displayHelp()
  {
    _sendToClient( "Help screen:" + _RESP_RET2 );
    _sendToClient( "   Version(v)    : display the version of the debuger.\t\t\t\t\t" + _RESP_RET );
    _sendToClient( "   Dettach(d)    : dettach the debugger from the valdaza engine and exit.\t" + _RESP_RET );
    _sendToClient( "   Stepinto(i)   : step into a valdaza tags.\t\t\t\t\t\t\t\t\t" + _RESP_RET );
    _sendToClient( "   Stepover(o)   : step over a valdaza tags.\t\t\t\t\t\t\t\t\t" + _RESP_RET );
    _sendToClient( "   Addbreak(a)   : add a breakpoint on a valdaza tags.\t\t\t\t\t\t" + _RESP_RET );
    _sendToClient( "          addbreak filename line.\t\t\t\t\t\t\t\t\t\t" + _RESP_RET2 );
    _sendToClient( "   Run(r)        : run the process in debug mode.\t\t\t\t\t\t" + _RESP_RET );
    _sendToClient( "   Break(b)      : break on next valdaza tags.\t\t\t\t\t\t\t\t" + _RESP_RET );
    _sendToClient( "   Help(h)       : display this screen.\t\t\t\t\t\t\t\t\t" + _RESP_RET );
    _sendToClient( _RESP_RET2 );
  }

  private TcpListener _listener;
  private static readonly int _port = 8010;

  /// <summary>
  /// Checkpoint kinds, passed by callers as ckType and echoed as a number in the break report.
  /// </summary>
  public static readonly int CK_EVALUATE = 0;
  public static readonly int CK_ASSIGN = 1;
  public static readonly int CK_ALLOC = 2;
  public static readonly int CK_INIT = 3;
  public static readonly int CK_EXCEPTION = 4;
  public static readonly int CK_RENDER = 5;

  private static Debug _debug;



  private static readonly String _REQ_VERSION = "version";
  private static readonly String _REQ_DETTACH = "dettach";
  private static readonly String _REQ_STEPINTO = "stepinto";
  private static readonly String _REQ_STEPOVER = "stepover";
  private static readonly String _REQ_ADDBRK = "addbreak";
  private static readonly String _REQ_EVALUATE = "evaluate";
  private static readonly String _REQ_RUN = "run";
  private static readonly String _REQ_BRK = "break";
  private static readonly String _REQ_HELP = "help";
  private static readonly String _REQ_MODE = "mode";

  private static readonly String _REQ_VERSION_S = "v";
  private static readonly String _REQ_DETTACH_S = "d";
  private static readonly String _REQ_STEPINTO_S = "i";
  private static readonly String _REQ_STEPOVER_S = "o";
  private static readonly String _REQ_ADDBRK_S = "a";
  private static readonly String _REQ_EVALUATE_S = "e";
  private static readonly String _REQ_RUN_S = "r";
  private static readonly String _REQ_BRK_S = "b";

  private static readonly String _RESP_WELCOME_BANNER = "Welcome, this is VALDAZA Debuger v1.0";
  private static readonly String _RESP_VERSION = "VALDAZA Debuger v1.0";
  private static readonly String _RESP_UNKNOWN = "Sorry, command is unknown";
  private static readonly String _RESP_DETTACH = "Dettach from process ok !";
  private static readonly String _RESP_RUN = "Run:";
  private static readonly String _RESP_BREAK = "Break:";
  private static readonly String _RESP_RET = "\r\n";
  private static readonly String _RESP_RET2 = "\r\n\r\n";

  private NetworkStream _stream;
  private StreamWriter _writer;
  private StreamReader _reader;
  private bool _sessionStart = false;


  /// <summary>
  /// Normal means no session is attached. Stop means render threads are parked in CheckPoint until
  /// a command changes the mode.
  /// </summary>
  private static readonly int _RT_NORMAL = 0;
  private static readonly int _RT_STEPINTO = 1;
  private static readonly int _RT_STEPOVER = 2;
  private static readonly int _RT_BREAK = 3;
  private static readonly int _RT_DEBUG = 4;
  private static readonly int _RT_STOP = 5;

  private static readonly int _MODE_USER = 0;
  private static readonly int _MODE_PLUGIN = 1;

  private int _runMode = _RT_NORMAL;
  private int _outputMode = _MODE_USER;

  /// <summary>
  /// Guards the run mode, the session flag, the breakpoint table and writes to the client.
  /// </summary>
  private readonly Object _mutex;

  /// <summary>
  /// Keys are "filename#line" strings; only presence is checked, and the value is always true.
  /// </summary>
  private readonly UbiHashtable _breakPoint;
  private RenderingContext _context = null;
  private UbiThread _debugThread;
}
}
