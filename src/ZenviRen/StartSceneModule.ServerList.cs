/*
 * Fills the partial SelectServer hook: given two or more servers it hands back a coroutine, which
 * StartChore yields; the coroutine shows the list, waits for the chosen Id and sets selectedServer
 * from it.
 */
using System.Collections;
using System.Collections.Generic;
using Melvezo;
using UnityEngine;
using ZenviRen.UI.Modal;
using static ZenviRen.UI.Modal.ModalModule;

namespace ZenviRen
{
    /// <summary>
    /// With more than one server the list opens in ServerListSelectPopup, the last choice
    /// selected, and the start waits for the choice.
    /// </summary>
    public partial class StartSceneModule
    {
        const string SELECTED_SERVER_KEY = "SelectedServerName";

        partial void SelectServer(List<ServerInfo> servers, ref IEnumerator selection)
        {
            // A single server leaves selection null, so StartChore keeps servers[0].
            if (servers.Count > 1)
                selection = SelectServerChore(servers);
        }

        IEnumerator SelectServerChore(List<ServerInfo> servers)
        {
            var serverList = servers.ConvertAll(server => new OpenServerListPopupMessage.ServerData
            {
                Id = server.Id,
                ServerName = server.ServerName,
                GameServer = server.GameServer,
            });
            var selected = WaitFor.Message<ResumeStartSceneLoadingAfterSelectServer>();
            new OpenServerListPopupMessage
            {
                // With no saved choice the first server's name is preselected; servers A and B
                // with nothing saved shows A selected.
                SelectedServerName = PlayerPrefs.GetString(SELECTED_SERVER_KEY, servers[0].ServerName),
                ServerList = serverList,
            }.Dispatch();
            yield return selected;

            selectedServer = servers.Find(server => server.Id == selected.Msg.Id);
            // Kept in PlayerPrefs so the next start preselects this server.
            PlayerPrefs.SetString(SELECTED_SERVER_KEY, selectedServer.ServerName);
        }
    }
}
