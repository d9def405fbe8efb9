/*
 * Converts values to short or obscured strings and back. B58 writes a non-negative int in base 58.
 * B64X XORs UTF-8 bytes with a repeating key and wraps them in Base64, so one routine both hides
 * and restores text. Encrypt hides a number inside a digit string built from one of four linear
 * formulas, with random padding digits around it.
 */
using System;
using System.Text;
using UnityEngine;

public static class B58 {
    public static string sBase58Alphabet = "123456789abcdefghijkmnopqrstuvwxyzABCDEFGHJKLMNPQRSTUVWXYZ";

    //NOTE - need some easy (fast) way to enctypt integer
    public static string EncodeBase58(int numberToShorten) {
        // Digits come out least significant first and are prepended to the result. Zero or a
        // negative input returns an empty string. Example: 100 gives 100 % 58 = 42 ('J'), then 1
        // ('2'), so the result is "2J".
        string ret = string.Empty;
        int length = sBase58Alphabet.Length;
        while (numberToShorten > 0) {
            int index = numberToShorten % length;
            numberToShorten = numberToShorten / length;
            ret = sBase58Alphabet[index] + ret;
        }
        return ret;
    }

    public static int DecodeBase58(string base58StringToExpand) {
        int retVal = 0;
        int power = 1;
        // Reads from the last character with place values 1, 58, 58 * 58, and so on: "2J" is 42 +
        // 1 * 58 = 100.
        while (base58StringToExpand.Length > 0) {
            string Sym = base58StringToExpand.Substring(base58StringToExpand.Length - 1);
            retVal += power * sBase58Alphabet.IndexOf(Sym);
            power = power * sBase58Alphabet.Length;
            base58StringToExpand = base58StringToExpand.Substring(0, base58StringToExpand.Length - 1);
        }
        return retVal;
    }
}

public static class B64X {
    public static byte[] Key = UTF8Encoding.UTF8.GetBytes("©Ђ,эЖЈГC‰ЬфTF}Ы");

    public static string Encode(string value) {
        return Convert.ToBase64String(Encode(UTF8Encoding.UTF8.GetBytes(value), Key));
    }
    public static string Decode(string value) {
        return UTF8Encoding.UTF8.GetString(Encode(Convert.FromBase64String(value), Key));
    }
    public static string Encrypt(string value, string key) {
        return Convert.ToBase64String(Encode(UTF8Encoding.UTF8.GetBytes(value), UTF8Encoding.UTF8.GetBytes(key)));
    }
    public static string Decrypt(string value, string key) {
        return UTF8Encoding.UTF8.GetString(Encode(Convert.FromBase64String(value), UTF8Encoding.UTF8.GetBytes(key)));
    }

    /// <summary>
    /// XORs byte i with key[i % key.Length] in place and returns the same array. Applying it twice
    /// with one key restores the input, which is why Decode and Decrypt reuse it.
    /// </summary>
    static byte[] Encode(byte[] bytes, byte[] key) {
        int j = 0;
        for (int i = 0; i < bytes.Length; i++) {
            bytes[i] = (byte)(bytes[i] ^ key[j]);//Encryption Algorithm 
            j++;
            if (j == key.Length)
                j = 0;
        }
        return bytes;
    }
}

public static class Encrypt {
    const int Variants = 4;
    //--------------------------------------------------	
    public static string EncryptInt(int Value, int UseVariant = -1) {
        // Random.Range with ints excludes its maximum, so a random variant is 1 to 4.
        int V = UseVariant;
        if (V < 1)
            V = UnityEngine.Random.Range(1, Variants + 1);

        int Teg = 0;
        switch (V) {
            case 1: Teg = (1739 + Value) * 2 + 3521; break;
            case 2: Teg = (4068 + Value) * 2 + 2963; break;
            case 3: Teg = (1352 + Value) * 2 + 3516; break;
            case 4: Teg = (2145 + Value) * 2 + 1642; break;
        }

        // Layout: a random digit 1-8, the variant digit, a random digit 1-8, Teg, then a random
        // suffix from 111 to 998 that always has three digits. Example: Value 5 with variant 1
        // gives Teg = (1739 + 5) * 2 + 3521 = 7009, so the output is for example "317" + "7009" +
        // "512".
        return UnityEngine.Random.Range(1, 9) + "" + V + UnityEngine.Random.Range(1, 9) + "" + Teg + "" + UnityEngine.Random.Range(111, 999);
    }
    //--------------------------------------------------
    public static string EncryptLong(long Value, int UseVariant = -1) {
        int V = UseVariant;
        if (V < 1)
            V = UnityEngine.Random.Range(1, Variants + 1);

        long Teg = 0;
        switch (V) {
            case 1: Teg = (1739 + Value) * 2 + 3521; break;
            case 2: Teg = (4068 + Value) * 2 + 2963; break;
            case 3: Teg = (1352 + Value) * 2 + 3516; break;
            case 4: Teg = (2145 + Value) * 2 + 1642; break;
        }
        return UnityEngine.Random.Range(1, 9) + "" + V + UnityEngine.Random.Range(1, 9) + "" + Teg + "" + UnityEngine.Random.Range(111, 999);
    }
    //--------------------------------------------------	
    public static int DecryptInt(string Value) {
        int V = (int)Char.GetNumericValue(Value[1]);
        if (V > Variants) return 0;
        // Drops the three leading digits and the three-digit suffix. "3177009512" yields 7009, and
        // variant 1 gives (7009 - 3521) / 2 - 1739 = 5.
        int Teg = Int32.Parse(Value.Substring(3, Value.Length - 6));

        int Res = 0;
        switch (V) {
            case 1: Res = ((Teg - 3521) / 2) - 1739; break;
            case 2: Res = ((Teg - 2963) / 2) - 4068; break;
            case 3: Res = ((Teg - 3516) / 2) - 1352; break;
            case 4: Res = ((Teg - 1642) / 2) - 2145; break;
        }
        return Res;
    }
    //--------------------------------------------------	
    public static long DecryptLong(string Value) {
        int V = (int)Char.GetNumericValue(Value[1]);
        if (V > Variants) return 0;
        long Teg = long.Parse(Value.Substring(3, Value.Length - 6));

        long Res = 0;
        switch (V) {
            case 1: Res = ((Teg - 3521) / 2) - 1739; break;
            case 2: Res = ((Teg - 2963) / 2) - 4068; break;
            case 3: Res = ((Teg - 3516) / 2) - 1352; break;
            case 4: Res = ((Teg - 1642) / 2) - 2145; break;
        }
        return Res;
    }
}
