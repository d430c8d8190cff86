// Test helpers: starts the stand-ins as child processes, and runs a controller's ajax action on a
// fake HTTP context, the way the MVC host hands Request, Response and Session to it.
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using Xunit;

namespace PrisaLio.Tests
{
    /// <summary>
    /// Runs one program under stubs through mono and kills it on Dispose. Tests hold an instance
    /// for as long as they need the process listening.
    /// </summary>
    public class StandIn : IDisposable
    {
        /// <summary>
        /// Computed once, when the type is first used, by walking up from the test binary folder to
        /// the first folder that holds PrisaLio.sln. Tests therefore have to run from a build
        /// folder below the solution.
        /// </summary>
        public static readonly string Root = FindRoot();
        readonly Process process;

        static string FindRoot()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "PrisaLio.sln"))) dir = dir.Parent;
            return dir.FullName;
        }

        // Runs stubs/<name>/bin/<name>.exe and waits for its "listening" line.
        public StandIn(string name, string args)
        {
            process = Run(name, args, false);
            var line = "";
            while (line != null && !line.Contains("listening")) line = process.StandardOutput.ReadLine();
            // A null line means the program stopped before it was ready, so its standard error
            // becomes the exception message.
            if (line == null) throw new InvalidOperationException(name + " did not start: " + process.StandardError.ReadToEnd());
        }

        public static Process Run(string name, string args, bool wait)
        {
            var exe = Path.Combine(Root, "stubs", name, "bin", name + ".exe");
            // The path is quoted so spaces in it survive. Shell execution is off because .NET
            // allows output redirection only then, and redirection is what lets the constructor
            // read the ready line.
            var info = new ProcessStartInfo("mono", "\"" + exe + "\" " + args)
            { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            var p = Process.Start(info);
            // With wait set, the caller gets the process only after it exits within 120000 ms (two
            // minutes), so ExitCode and the output can be read. Otherwise a TimeoutException names
            // the program and its arguments.
            if (wait && !p.WaitForExit(120000)) throw new TimeoutException(name + " " + args);
            return p;
        }

        public void Dispose()
        {
            // Kill throws InvalidOperationException when the process has already exited, so
            // Dispose succeeds either way.
            try { process.Kill(); } catch (InvalidOperationException) { }
        }
    }

    // The SQL Server stand-in on the port of App.config, on a fresh database holding schema.sql,
    // after CheckDataTable.Start as the program runs it at start.
    public class DbFixture : IDisposable
    {
        readonly StandIn server;

        public DbFixture()
        {
            // A new file name per fixture gives every test run an empty database to load the
            // schema into.
            var db = Path.Combine(Path.GetTempPath(), "prisalio-test-" + Guid.NewGuid().ToString("N") + ".db");
            server = new StandIn("SqlServer", "--port 11433 --db \"" + db + "\"");
            var schema = Path.Combine(StandIn.Root, "002_PrisaLio", "src", "App_Data", "schema.sql");
            // The same program, run again in script mode, sends schema.sql to the server on that
            // port and is waited for. A non-zero exit code stops the fixture, with the program's
            // error output as the message.
            var load = StandIn.Run("SqlServer", "--script \"" + schema + "\" --port 11433", true);
            if (load.ExitCode != 0) throw new InvalidOperationException(load.StandardError.ReadToEnd());
            // This step runs against the server just loaded, so it has to follow the script step
            // above.
            CheckDataTable.Start();
            Directory.CreateDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Img", "EmpPhoto"));
            // The first photo folder lies under the test binary folder; this one is relative to
            // the current working directory.
            Directory.CreateDirectory("EmpImg");
            BLL.BLLUploadLog.LoadWebSocketsHelper();
        }

        public void Dispose()
        {
            server.Dispose();
        }
    }

    /// <summary>
    /// Ties every [Collection("db")] class to one DbFixture, created before the first of them runs
    /// and disposed after the last.
    /// </summary>
    [CollectionDefinition("db")]
    public class DbCollection : ICollectionFixture<DbFixture> { }

    public static class Web
    {
        class Request : HttpRequestBase
        {
            public NameValueCollection Values = new NameValueCollection();
            public HttpFileCollectionBase FileList;
            /// <summary>
            /// The indexer, Form, QueryString and Params all read the same Values, so a pair added
            /// once is seen by the action however it asks.
            /// </summary>
            public override string this[string key] { get { return Values[key]; } }
            public override NameValueCollection Form { get { return Values; } }
            public override NameValueCollection QueryString { get { return Values; } }
            public override NameValueCollection Params { get { return Values; } }
            /// <summary>
            /// Null unless Call was given files.
            /// </summary>
            public override HttpFileCollectionBase Files { get { return FileList; } }
        }

        class Response : HttpResponseBase
        {
            /// <summary>
            /// Write calls and code that writes to Output both end in this one writer, which Call
            /// reads back as the action's text.
            /// </summary>
            public StringWriter Text = new StringWriter();
            public override void Write(string s) { Text.Write(s); }
            public override void Write(object o) { Text.Write(o); }
            public override TextWriter Output { get { return Text; } }
        }

        public class Session : HttpSessionStateBase
        {
            /// <summary>
            /// Hashtable gives null for a name never set, so an action sees null for any entry it
            /// was not given.
            /// </summary>
            readonly Hashtable values = new Hashtable();
            public override object this[string name] { get { return values[name]; } set { values[name] = value; } }
        }

        class Context : HttpContextBase
        {
            public Request Req = new Request();
            public Response Res = new Response();
            /// <summary>
            /// Holds whatever session the caller passes, null included.
            /// </summary>
            public HttpSessionStateBase State;
            /// <summary>
            /// Each context gets its own Items table, so nothing stored there passes from one call
            /// to the next.
            /// </summary>
            readonly Hashtable items = new Hashtable();
            public override HttpRequestBase Request { get { return Req; } }
            public override HttpResponseBase Response { get { return Res; } }
            public override HttpSessionStateBase Session { get { return State; } }
            public override IDictionary Items { get { return items; } }
        }

        // A session that has logged in, as HomeController leaves it.
        public static Session LoggedIn()
        {
            var s = new Session();
            // UserID "1" is the only entry this helper sets; an action reading any other session
            // entry gets null.
            s["UserID"] = "1";
            return s;
        }

        // Calls controller.ajax() with method and the name/value pairs as the request's values, and
        // gives back what the action wrote.
        public static string Ajax(Controller controller, Session session, string method, params string[] pairs)
        {
            // The method name goes in as the first pair, and no files are attached.
            return Call(controller, session, "ajax", null, new[] { "method", method }.Concat(pairs).ToArray());
        }

        public static string Call(Controller controller, Session session, string action, HttpFileCollectionBase files, params string[] pairs)
        {
            var ctx = new Context { State = session };
            ctx.Req.FileList = files;
            // Pairs are read two at a time as name, value, and an odd trailing name is dropped:
            // {"a","1","b"} adds only a=1.
            for (int i = 0; i + 1 < pairs.Length; i += 2) ctx.Req.Values.Add(pairs[i], pairs[i + 1]);
            // Set before the call so the controller's Request, Response and Session resolve to
            // this context.
            controller.ControllerContext = new ControllerContext(ctx, new RouteData(), controller);
            // Looks the action up by name among public methods and calls it with no arguments. An
            // exception inside the action arrives wrapped in TargetInvocationException.
            var result = controller.GetType().GetMethod(action).Invoke(controller, null);
            // Text written to the response comes first, followed by the content of a returned
            // ContentResult; any other result type adds nothing.
            return ctx.Res.Text.ToString() + (result is ContentResult ? ((ContentResult)result).Content : "");
        }
    }
}
