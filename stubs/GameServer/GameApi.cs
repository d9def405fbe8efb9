// Stand-in for the game's server (and VK's API): the game's requests (TServer.cs), answered from the
// stored state in the formats TServer's callbacks parse. Every reply field is a string, as in the
// client's Json* classes; "0" stands for "none" in ids.
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace GameServerStandIn
{
    public partial class GameServer
    {
        Reply Game(string name, NameValueCollection f)
        {
            Account me = Find(f["uid"]);
            Account who = me ?? new Account(); // uid 0: no requests, friends or confirmations
            switch (name)
            {
                case "add_soc_net.php": return Text(AddSocNet(me, f["soc_net"], f["soc_user_id"]));
                case "get_uid.php": return Text((state.NextUid - 1).ToString()); // the last uid issued
                case "save_game.php":
                    int level;
                    if (me == null || !int.TryParse(f["level"], out level)) return Text("0");
                    me.Save = f["saves"];
                    me.SaveLevel = me.Level = level;
                    return Updated();
                case "load_game.php":
                    return me?.Save != null ? Text(me.Save) : NotFound("no save");
                case "get_level.php": return Text(me == null ? "0" : me.SaveLevel.ToString());
                case "update_level.php": return Update(me, f, "level", n => me.Level = n);
                case "update_rating.php": return Update(me, f, "rating", n => me.Rating = n);
                case "update_score_2048.php": return Update(me, f, "score_2048", n => me.Score2048 = n);
                case "update_user_name.php": return Update(me, f, null, null);
                case "get_server_awards.php":
                    return Text(me == null ? "" : string.Join(";", me.Awards.Select(a => a.Key + ":" + a.Value)));
                case "use_server_awards.php":
                    if (me == null || me.Awards.Count == 0) return Text("0");
                    me.Awards.Clear();
                    return Updated();
                case "get_last_news_date.php": return Text(state.NewsDate ?? "");
                case "get_requests_counts.php":
                    return Json(new
                    {
                        InRequests = state.Requests.Count(r => IsTo(who, r)).ToString(),
                        OutRequests = state.Requests.Count(r => r.From == who.Uid).ToString(),
                        ConfirmRequests = state.Confirmations.Count(c => c.For == who.Uid).ToString(),
                    });
                case "get_friends.php":
                    return Json(who.Friends.Select(Find).Where(a => a != null).Select(FriendInfo));
                case "get_friend_info.php":
                    return me == null ? NotFound("unknown uid") : Json(new[] { FriendInfo(me) });
                case "add_friend_request.php": return Text(AddFriendRequest(me, f));
                case "add_friend_by_code.php": return Text(AddFriendByCode(me, f["ref_code"], f["name"]));
                case "del_friend_request.php":
                    int removed = state.Requests.RemoveAll(r => r.From == who.Uid && r.ToSocNet == f["soc_net"] && r.ToSocUserId == f["soc_user_id"]);
                    return removed > 0 ? Updated() : Text("0");
                case "get_in_requests.php":
                    return Json(state.Requests.Where(r => IsTo(who, r)).Select(r => RequestInfo(r, r.From.ToString(), SenderName(r))));
                case "get_out_requests.php":
                    return Json(state.Requests.Where(r => r.From == who.Uid)
                        .Select(r => RequestInfo(r, (Target(r.ToSocNet, r.ToSocUserId)?.Uid ?? 0).ToString(), r.ToName)));
                case "get_confirm_requests.php":
                    return Json(state.Confirmations.Where(c => c.For == who.Uid).Select(c => Find(c.Friend)).Where(a => a != null).Select(UserInfo));
                case "confirm_invite.php": return Text(ConfirmInvite(Find(f["my_uid"]), Find(f["friend_uid"])));
                case "confirm_that_we_are_added.php": return Text(ConfirmAdded(Find(f["my_uid"]), Find(f["friend_uid"])));
                case "get_rating_friends.php":
                    if (me == null) return NotFound("unknown uid");
                    return Json(Ratings(me, new[] { me }.Concat(me.Friends.Select(Find).Where(a => a != null)), false));
                case "get_rating_total.php":
                    if (me == null) return NotFound("unknown uid");
                    return Json(Ratings(me, state.Accounts.Values, true));
            }
            return null;
        }

        Account Find(string uid)
        {
            int n;
            return int.TryParse(uid, out n) ? Find(n) : null;
        }

        Account Find(int uid)
        {
            Account a;
            return state.Accounts.TryGetValue(uid, out a) ? a : null;
        }

        // The account a social user (or, for net "3", a uid) belongs to.
        Account Target(string net, string id)
        {
            if (net == "3") return Find(id);
            return state.Accounts.Values.FirstOrDefault(a => a.SocIds.TryGetValue(net ?? "", out string s) && s == id);
        }

        // The sender's account name, else the name posted with a code request.
        string SenderName(FriendRequest r)
        {
            string name = Find(r.From)?.Name;
            return string.IsNullOrEmpty(name) ? r.FromName : name;
        }

        static bool IsTo(Account a, FriendRequest r)
        {
            string id;
            return r.ToSocNet == "3" ? r.ToSocUserId == a.Uid.ToString() : a.SocIds.TryGetValue(r.ToSocNet, out id) && id == r.ToSocUserId;
        }

        Reply Updated()
        {
            Changed();
            return Text("1");
        }

        // Sets the number field, and the user name when one is posted; "1" on success, else "0".
        Reply Update(Account me, NameValueCollection f, string field, System.Action<int> set)
        {
            int n = 0;
            if (me == null || (field != null && !int.TryParse(f[field], out n))) return Text("0");
            set?.Invoke(n);
            if (!string.IsNullOrEmpty(f["user_name"])) me.Name = f["user_name"];
            return Updated();
        }

        // The same social user always gets the same uid; a known uid posting a network it has no id
        // on gets that id linked; anyone else gets a new uid.
        string AddSocNet(Account me, string net, string id)
        {
            if (string.IsNullOrEmpty(net) || string.IsNullOrEmpty(id) || net == "3") return me == null ? "0" : me.Uid.ToString();
            Account owner = Target(net, id);
            if (owner == null)
            {
                owner = me;
                if (owner == null || owner.SocIds.ContainsKey(net))
                {
                    owner = new Account { Uid = state.NextUid++ };
                    state.Accounts[owner.Uid] = owner;
                }
                owner.SocIds[net] = id;
                Changed();
            }
            return owner.Uid.ToString();
        }

        // "1": sent to someone not yet playing (the client then posts on their wall); "2": sent to a
        // player; "0": failed (unknown sender, oneself, already friends, already sent).
        string AddFriendRequest(Account me, NameValueCollection f)
        {
            string net = f["soc_net"], id = f["soc_user_id"];
            if (me == null || string.IsNullOrEmpty(net) || string.IsNullOrEmpty(id) || id == "0" || net == "3") return "0";
            Account target = Target(net, id);
            if (!CanRequest(me, target, net, id)) return "0";
            state.Requests.Add(new FriendRequest
            {
                From = me.Uid, OwnerSocNet = f["owner_socnet"], OwnerSocUserId = f["owner_soc_userid"],
                ToSocNet = net, ToSocUserId = id, ToName = f["name"] ?? ""
            });
            Changed();
            return target == null ? "1" : "2";
        }

        // "2" followed by the code on success, "0" on failure.
        string AddFriendByCode(Account me, string code, string myName)
        {
            Account target = Find(B58.Decode(code));
            if (me == null || target == null || !CanRequest(me, target, "3", target.Uid.ToString())) return "0";
            string net = me.SocIds.ContainsKey("1") ? "1" : me.SocIds.Keys.FirstOrDefault() ?? "0";
            code = B58.Encode(target.Uid);
            state.Requests.Add(new FriendRequest
            {
                From = me.Uid, FromName = myName ?? "", OwnerSocNet = net, OwnerSocUserId = me.SocId(net),
                ToSocNet = "3", ToSocUserId = target.Uid.ToString(), ToName = code
            });
            Changed();
            return "2" + code;
        }

        bool CanRequest(Account me, Account target, string net, string id)
        {
            return target != me && (target == null || !me.Friends.Contains(target.Uid))
                && !state.Requests.Any(r => r.From == me.Uid && r.ToSocNet == net && r.ToSocUserId == id);
        }

        // me accepts friend's request(s): "2" added (friend must then confirm), "0" nothing to accept
        // or already friends (the client drops the row), "1" failure (unknown account).
        string ConfirmInvite(Account me, Account friend)
        {
            if (me == null || friend == null || me == friend) return "1";
            if (state.Requests.RemoveAll(r => r.From == friend.Uid && IsTo(me, r)) == 0) return "0";
            string result = "0";
            if (!me.Friends.Contains(friend.Uid))
            {
                me.Friends.Add(friend.Uid);
                state.Confirmations.Add(new Confirmation { For = friend.Uid, Friend = me.Uid });
                result = "2";
            }
            Changed();
            return result;
        }

        // me confirms that friend accepted: same codes as ConfirmInvite.
        string ConfirmAdded(Account me, Account friend)
        {
            if (me == null || friend == null || me == friend) return "1";
            if (state.Confirmations.RemoveAll(c => c.For == me.Uid && c.Friend == friend.Uid) == 0) return "0";
            string result = "0";
            if (!me.Friends.Contains(friend.Uid))
            {
                me.Friends.Add(friend.Uid);
                result = "2";
            }
            Changed();
            return result;
        }

        static object UserInfo(Account a)
        {
            return new
            {
                uid = a.Uid.ToString(), user_name = a.Name, level = a.Level.ToString(), score_2048 = a.Score2048.ToString(),
                vk_id = a.SocId("1"), fb_id = a.SocId("2")
            };
        }

        // The friend's network for photos and names: VK if linked, else Facebook.
        static object FriendInfo(Account a)
        {
            string net = a.SocIds.ContainsKey("1") ? "1" : a.SocIds.ContainsKey("2") ? "2" : "0";
            return new
            {
                uid = a.Uid.ToString(), user_name = a.Name, level = a.Level.ToString(), score_2048 = a.Score2048.ToString(),
                friend_socnet = net, friend_soc_userid = a.SocId(net), vk_id = a.SocId("1"), fb_id = a.SocId("2")
            };
        }

        static object RequestInfo(FriendRequest r, string uid, string name)
        {
            return new
            {
                uid, user_name = name ?? "", socnet = r.ToSocNet, soc_userid = r.ToSocUserId,
                owner_socnet = r.OwnerSocNet ?? "0", owner_soc_userid = r.OwnerSocUserId ?? "0"
            };
        }

        // Element 0 is the player with their place. Then, for the friends table, every other row; for the
        // total table, the first 100 places (the client skips element 0 there).
        static object[] Ratings(Account me, IEnumerable<Account> accounts, bool total)
        {
            List<Account> ranked = accounts.OrderByDescending(a => a.Rating).ThenBy(a => a.Uid).ToList();
            System.Func<Account, object> row = a => new
            {
                rating = a.Rating.ToString(), user_name = a.Name, uid = a.Uid.ToString(), pos = (ranked.IndexOf(a) + 1).ToString()
            };
            IEnumerable<Account> rows = total ? ranked.Take(100) : ranked.Where(a => a != me);
            return new[] { row(me) }.Concat(rows.Select(row)).ToArray();
        }
    }
}
