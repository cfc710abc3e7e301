/*
 * Turns a 12-card deck into a shareable base64 code and back into a list of card ids. Encode
 * checks the deck rules, maps each card's uniqueId to one char, UTF-8 encodes those chars and
 * base64 encodes the bytes. Decode runs the same chain in reverse and returns null whenever a
 * check or the base64 parse fails.
 */
using EvtaRel.Data;
using static ZenviRen.Data.DB;
using Melvezo;
using System;
using System.Collections.Generic;
using System.Linq;

public static class DeckCodeHelper
{
    public static string Encode(List<CardData> deck)
    {
        if(!CheckEncodingRules(deck))
        {
            return null;
        }
        
        char[] rawChar = new char[deck.Count];
        for (int i = 0; i < deck.Count; ++i)
        {
            // Each id becomes a single UTF-16 char, so ids below 128 take one UTF-8 byte and
            // larger ones take more; id 200, for example, takes two bytes.
            rawChar[i] = (char)deck[i].uniqueId;
        }

        byte[] byteArray = System.Text.Encoding.UTF8.GetBytes(rawChar);
        string encoded = System.Convert.ToBase64String(byteArray);

        return encoded;
    }

    public static List<int> Decode(string encoded)
    {
        if(!CheckEncodedRules(encoded))
        {
            return null;
        }

        byte[] byteArray;
        try
        {
            byteArray = System.Convert.FromBase64String(encoded);
        }
        catch (FormatException)
        {
            return null;
        }

        char[] rawdate = System.Text.Encoding.UTF8.GetChars(byteArray);

        var decoded = new List<int>();

        for(int i=0; i< rawdate.Length; ++i)
        {
            decoded.Add((int)rawdate[i]);
        }

        if (!CheckDecodedRules(decoded))
        {
            return null;
        }

        return decoded;
    }

    /// <summary>
    /// A deck can be encoded only if it is non-null, has exactly 12 cards and holds at least 3
    /// character cards of cost 0.
    /// </summary>
    static bool CheckEncodingRules(List<CardData> deck)
    {
        if(deck == null)
        {
            return false;
        }

        if(deck.Count != 12)
        {
            return false;
        }

        int vanillaCount = 0;
        foreach (var card in deck)
        {
            if (card.cardType.IsCharacterCard() && card.cost == 0)
            {
                vanillaCount++;
            }
        }

        if (vanillaCount < 3)
        {
            return false;
        }

        return true;
    }

    static bool CheckEncodedRules(string encoded)
    {
        if (encoded.IsNullOrEmpty())
        {
            return false;
        }

        return true;
    }

    static bool CheckDecodedRules(List<int> decoded)
    {
        // An id equal to the total card count still passes. With 300 cards, 300 is accepted and
        // 301 rejects the whole code.
        if (decoded.Exists(x => x > CardDataRepository.GetAllCard().Count))
        {
            return false;
        }

        return true;
    }
}
