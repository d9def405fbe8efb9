// Stand-in for the game's server (and VK's API): the stored state, kept in memory and, when a state
// file is given, written to it as JSON after each change. B58 is the client's referral-code encoding.
using System.Collections.Generic;

namespace GameServerStandIn
{
    public class State
    {
        public int NextUid = 1;
        public Dictionary<int, Account> Accounts = new Dictionary<int, Account>();
        public List<FriendRequest> Requests = new List<FriendRequest>();
        public List<Confirmation> Confirmations = new List<Confirmation>();
        // Served by get_last_news_date.php; a client that has not seen this date shows the news mark.
        public string NewsDate = "2024-01-01 00:00:00";
        public List<string> VkTokens = new List<string>();
        public List<VkPost> VkPosts = new List<VkPost>();
    }

    public class Account
    {
        public int Uid;
        public Dictionary<string, string> SocIds = new Dictionary<string, string>(); // soc_net ("1" VK, "2" FB) -> soc_user_id
        public string Name = "";
        public int Level;
        public int SaveLevel;   // the level posted with the save
        public int Rating;
        public int Score2048;
        public string Save;     // the JSON posted to save_game.php
        public List<int> Friends = new List<int>();
        public Dictionary<int, long> Awards = new Dictionary<int, long>(); // award type -> amount

        public string SocId(string net) { string id; return SocIds.TryGetValue(net, out id) ? id : "0"; }
    }

    // A request from account From to the social user (ToSocNet, ToSocUserId); ToSocNet "3" means by
    // referral code, with the target's uid as ToSocUserId.
    public class FriendRequest
    {
        public int From;
        public string FromName;
        public string OwnerSocNet;
        public string OwnerSocUserId;
        public string ToSocNet;
        public string ToSocUserId;
        public string ToName;
    }

    // Friend accepted For's request; For still has to confirm that they are added.
    public class Confirmation
    {
        public int For;
        public int Friend;
    }

    public class VkPost
    {
        public string OwnerId;
        public string Message;
    }

    public static class B58
    {
        const string Alphabet = "123456789abcdefghijkmnopqrstuvwxyzABCDEFGHJKLMNPQRSTUVWXYZ";

        public static string Encode(int n)
        {
            string s = "";
            for (; n > 0; n /= Alphabet.Length) s = Alphabet[n % Alphabet.Length] + s;
            return s;
        }

        // -1 for a code that is empty, has a symbol outside the alphabet or is too large.
        public static int Decode(string code)
        {
            if (string.IsNullOrEmpty(code)) return -1;
            long n = 0;
            foreach (char c in code)
            {
                int i = Alphabet.IndexOf(c);
                if (i < 0) return -1;
                n = n * Alphabet.Length + i;
                if (n > int.MaxValue) return -1;
            }
            return (int)n;
        }
    }
}
