/*
 * Holds one WebSocket user's session ID, user ID, login time and SuperWebSocket connection.
 */
using System;
using SuperWebSocket;
namespace WebSockeTool
{
    public struct UserSesson
    {
        public string SessonID;
        public string UserID;
        public DateTime LoginTime;
        public WebSocketSession Session;
    }
}
