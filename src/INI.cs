/*
 * Keeps settings as a string-to-string dictionary and moves it between that dictionary and a file
 * of key=value lines. LoadFromFile fills a caller-supplied dictionary, the typed GetValue helpers
 * read it with defaults, the SetValue helpers write into it, and SaveToFile writes it back.
 * UseBase64Encrypt obscures whole lines through B64X. UseDiffValuesEncrypt stores ints and longs
 * in the Encrypt digit layout. Both flags must have the same values for saving and for loading.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Globalization;

// ReSharper disable once CheckNamespace
public static class INI {
    public static bool UseDiffValuesEncrypt;
    public static bool UseBase64Encrypt = true;


    public static string GetValue(Dictionary<string, string> Data, string KeyName, string DefValue = "") {
        return Data.ContainsKey(KeyName) ? Data[KeyName] : DefValue;
    }

    public static int GetValueInt(Dictionary<string, string> Data, string KeyName, int DefValue = 0) {
        if (Data.ContainsKey(KeyName)) {
            string S = Data[KeyName];
            // An empty value counts as missing and returns DefValue.
            if (S == string.Empty) return DefValue;

            // With encryption on, the value must be in EncryptInt's layout. It goes to DecryptInt,
            // with no fallback to plain parsing.
            if (UseDiffValuesEncrypt)
                return Encrypt.DecryptInt(S);
            int Result = DefValue;
            Int32.TryParse(S, out Result);
            return Result;
        } else
            return DefValue;
    }

    public static float GetValueFloat(Dictionary<string, string> Data, string KeyName, float DefValue = 0) {
        if (Data.ContainsKey(KeyName)) {
            string S = Data[KeyName];
            if (S == string.Empty) return DefValue;

            float Result = DefValue;
            // Tries the invariant culture first, which matches SetValueFloat, and then the current
            // culture. For example, "1,5" fails the invariant parse but can still read as 1.5
            // where a comma is the decimal separator.
            if (!float.TryParse(S, NumberStyles.Float, CultureInfo.InvariantCulture, out Result))
                float.TryParse(S, out Result);
            return Result;
        } else
            return DefValue;
    }

    public static long GetValueLong(Dictionary<string, string> Data, string KeyName, long DefValue = 0) {
        if (Data.ContainsKey(KeyName)) {
            string S = Data[KeyName];
            if (S == string.Empty) return DefValue;


            if (UseDiffValuesEncrypt)
                return Encrypt.DecryptLong(S);
            long Result = DefValue;
            Int64.TryParse(S, out Result);
            return Result;
        } else
            return DefValue;
    }
    //-----------------------------------------------
    public static bool LoadFromFile(Dictionary<string, string> Data, string FileName, bool PersistentFolder = true) {
        StreamReader S;
        if (PersistentFolder) {
            S = FileManager.StreamReaderInPersistentFolder(FileName);
        } else {
            S = FileManager.StreamReaderInGameFolder(FileName);
        }
        // A missing file returns false and leaves Data unchanged.
        if (S != null) {
            using (S)
            while (!S.EndOfStream) {
                // Each whole line is Base64-decoded before the comment and blank checks; an
                // invalid Base64 line throws, and the file is closed.
                string Line = S.ReadLine().Trim();

                if (UseBase64Encrypt)
                    Line = B64X.Decode(Line);

                if (string.IsNullOrEmpty(Line))
                    continue;

                if (Line.StartsWith(";")) {
                    continue;
                }

                // Splits at the first '=', so a value may itself contain '='. "a = b=c" gives key
                // "a" and value "b=c", and "a=" gives an empty value. Lines without '=' are
                // skipped.
                if (Line.Contains("=")) {
                    int P = Line.IndexOf("=");
                    string KeyName = Line.Substring(0, P).Trim();
                    string Value = string.Empty;
                    if (P + 1 < Line.Length)
                        Value = Line.Substring(P + 1, Line.Length - P - 1).Trim();

                    // Dictionary.Add throws on a key that appears twice in the file or is already
                    // in Data.
                    Data.Add(KeyName, Value);
                }
            }
            S.Close();
            return true;
        } else return false;
    }
    //-----------------------------------------------
    public static void SaveToFile(Dictionary<string, string> Data, string FileName, bool PersistentFolder = true) {
        StreamWriter S;
        if (PersistentFolder) {
            S = FileManager.StreamWriterInPersistentFolder(FileName);
        } else {
            S = FileManager.StreamWriterInGameFolder(FileName);
        }

        // Writes one line per pair in dictionary order, replacing any existing file. B64X output
        // has no line breaks, so each saved line reads back as one line.
        foreach (var kvp in Data) {
            string Line = kvp.Key + "=" + kvp.Value;

            if (UseBase64Encrypt)
                Line = B64X.Encode(Line);

            S.WriteLine(Line);
        }
        S.Close();
    }
    //-----------------------------------------------
    public static void SetValueInt(Dictionary<string, string> Data, string KeyName, int Value) {
        //NOTE - for encryption
        if (UseDiffValuesEncrypt) {
            // EncryptInt picks a random variant and random padding, so the same value can be
            // stored as a different string on each save.
            string StrValue = Encrypt.EncryptInt(Value);
            Data[KeyName] = StrValue;
        } else
            Data[KeyName] = "" + Value;
    }
    //-----------------------------------------------
    public static void SetValueFloat(Dictionary<string, string> Data, string KeyName, float Value) {
        // The invariant culture keeps '.' as the separator, so GetValueFloat's first parse
        // succeeds.
        Data[KeyName] = Value.ToString(CultureInfo.InvariantCulture);
    }
    //-----------------------------------------------
    public static void SetValueLong(Dictionary<string, string> Data, string KeyName, long Value) {
        //NOTE - for encryption
        if (UseDiffValuesEncrypt) {
            string StrValue = Encrypt.EncryptLong(Value);
            Data[KeyName] = StrValue;
        } else
            Data[KeyName] = "" + Value;
    }

}
