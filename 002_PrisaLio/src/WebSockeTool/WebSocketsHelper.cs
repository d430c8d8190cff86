/*
 * Runs a SuperWebSocket server on one port and keeps the open sessions in a table keyed by session
 * ID, so text can be pushed to every open page. The constructor configures the server, wiring its
 * connect, close and message handlers, and then starts it. Connect adds an entry and close removes
 * it, so SendAllUser reaches only the sessions open at that moment.
 */
using SuperSocket.SocketBase;
using SuperSocket.SocketBase.Config;
using Newtonsoft.Json;
using SuperWebSocket;
using System;
using System.Collections;
using System.Collections.Generic;

namespace WebSockeTool
{
    public class WebSocketsHelper
    {
        /// <summary>
        /// Keyed by SessionID with UserSesson values; filled in NewSessionConnected and emptied in
        /// SessionClosed.
        /// </summary>
        public Hashtable Users;
        /// <summary>
        /// The WebSocket server manage component.
        /// </summary>
        protected WebSocketServer WebSocketServer { get; private set; }


        /// <summary>
        /// Setup must run before StartServer, because Setup assigns the WebSocketServer property
        /// that StartServer uses.
        /// </summary>
        public WebSocketsHelper(int port)
        {
            try
            {
                Users = Hashtable.Synchronized(new Hashtable());
                Setup(port);
                StartServer();
            }
            catch (Exception ex)
            {
                PrisaLio.UploadLog.SetLog("WebSocketsHelper:" + ex.Message);
            }
        }
        /// <summary>
        /// Handlers are attached before the server's own Setup is called, and the caller's
        /// configurator fills the ServerConfig before it is passed in; the root config turns off
        /// the performance data collector.
        /// </summary>
        public void Setup(WebSocketServer websocketServer, Action<ServerConfig> configurator)
        {
            var rootConfig = new RootConfig()
            {
                DisablePerformanceDataCollector = true
            };

            websocketServer.NewSessionConnected += new SessionHandler<WebSocketSession>(NewSessionConnected);
            websocketServer.SessionClosed += new SessionHandler<WebSocketSession, CloseReason>(SessionClosed);
            websocketServer.NewMessageReceived += new SessionHandler<WebSocketSession, string>(NewMessageReceived);
            var serverConfig = new ServerConfig();
            configurator(serverConfig);


            if (!websocketServer.Setup(rootConfig, serverConfig))
                throw new InvalidOperationException("WebSocket server setup failed");

            WebSocketServer = websocketServer;
        }
        /// <summary>
        /// Listens on all addresses at the given port, with at most 100 connections and a request
        /// length limit of 100000.
        /// </summary>
        public void Setup(int port)
        {
            Setup(new WebSocketServer()
            , config =>
            {
                config.Port = port;
                config.Ip = "Any";
                config.MaxConnectionNumber = 100;
                config.MaxRequestLength = 100000;
                config.Name = "SuperWebSocket ServerImg";
            });
        }

        protected void NewMessageReceived(WebSocketSession session, string e)
        {

        }
        public void SendAllUser(string value)
        {
            ArrayList sessions;
            lock (Users.SyncRoot)
                sessions = new ArrayList(Users.Values);
            foreach (UserSesson v in sessions)
            {
                try
                {
                    v.Session.Send(value);
                }
                catch
                {

                }
            }
        }
        public void StartServer()
        {
            if (!WebSocketServer.Start())
                throw new InvalidOperationException("WebSocket server did not start");
        }
        public void StopServer()
        {  
            WebSocketServer.Stop();
        }
        private void NewSessionConnected(WebSocketSession session)
        {
            UserSesson newuser = default(UserSesson);
            newuser.SessonID = session.SessionID;
            // Every session gets the same UserID, so only SessonID tells the entries apart.
            newuser.UserID =  "1";
            newuser.Session = session;
            Users[newuser.SessonID] = newuser;
        }
        private void SessionClosed(WebSocketSession session, CloseReason reason)
        {
            Users.Remove(session.SessionID);
        }

        /// <summary>
        /// Builds the text with each part escaped as a JSON string: index "1", cmd "a" and value "b"
        /// give {"index":"1","cmd":"a","value":"b"}, the form callers pass to SendAllUser.
        /// </summary>
        public string BuildStrToSend(string index, string cmd,  string value)
        {
            return "{\"index\":" + JsonConvert.ToString(index) + ",\"cmd\":" + JsonConvert.ToString(cmd) + ",\"value\":" + JsonConvert.ToString(value) + "}";
        }


    }

}
