// Stand-in for VK's API (VK is a sign-in service), served by the game server stand-in under /vk/;
// the client reaches it through the setting VK_API_URL = "http://127.0.0.1:<port>/vk/".
// The one local VK user comes from the environment: VK_USER_ID (default "1001") and VK_USER_NAME
// (default "Vk User"). The other VK users it knows are the VK ids registered through add_soc_net.php,
// named with their account's user name.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace GameServerStandIn
{
    public partial class GameServer
    {
        public string VkUserId = Environment.GetEnvironmentVariable("VK_USER_ID") ?? "1001";
        public string VkUserName = Environment.GetEnvironmentVariable("VK_USER_NAME") ?? "Vk User";

        // A 1x1 transparent PNG, served for every photo.
        static readonly byte[] BlankPng = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");

        Reply Vk(string path, NameValueCollection q)
        {
            if (path.StartsWith("photo/") && path.EndsWith(".png"))
                return new Reply { Type = "image/png", Body = BlankPng };
            if (path == "authorize")
            {
                string token = Guid.NewGuid().ToString("N");
                state.VkTokens.Add(token);
                Changed();
                return Json(new { access_token = token, expires_in = 86400, user_id = VkUserId });
            }
            if (!path.StartsWith("method/")) return null;
            if (string.IsNullOrEmpty(q["access_token"]) || !state.VkTokens.Contains(q["access_token"]))
                return VkError(5, "User authorization failed");

            Dictionary<string, string> users = VkUsers();
            switch (path.Substring("method/".Length))
            {
                case "users.get":
                    string[] ids = (q["user_ids"] ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
                    return Json(new { response = ids.Where(users.ContainsKey).Select(id => VkUser(id, users[id])).ToArray() });
                case "friends.search":
                    string part = q["q"] ?? "";
                    object[] items = users.Where(u => u.Key != VkUserId && u.Value.Contains(part, StringComparison.OrdinalIgnoreCase))
                        .Select(u => VkUser(u.Key, u.Value)).ToArray();
                    return Json(new { response = new { count = items.Length, items } });
                case "wall.post":
                    state.VkPosts.Add(new VkPost { OwnerId = q["owner_id"] ?? "", Message = q["message"] ?? "" });
                    Changed();
                    return Json(new { response = new { post_id = state.VkPosts.Count } });
            }
            return VkError(3, "Unknown method passed");
        }

        // VK id -> full name: the local user first, then the registered VK ids.
        Dictionary<string, string> VkUsers()
        {
            var users = new Dictionary<string, string> { [VkUserId] = VkUserName };
            foreach (Account a in state.Accounts.Values)
                if (a.SocIds.ContainsKey("1") && !users.ContainsKey(a.SocIds["1"]))
                    users[a.SocIds["1"]] = a.Name ?? "";
            return users;
        }

        object VkUser(string id, string name)
        {
            long number;
            int space = name.IndexOf(' ');
            return new
            {
                id = long.TryParse(id, out number) ? (object)number : id,
                first_name = space < 0 ? name : name.Substring(0, space),
                last_name = space < 0 ? "" : name.Substring(space + 1),
                photo_100 = Url + "vk/photo/" + id + ".png"
            };
        }

        static Reply VkError(int code, string message)
        {
            return Json(new { error = new { error_code = code, error_msg = message } });
        }
    }
}
