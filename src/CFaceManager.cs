/*
 * Turns chat text with face tokens into markup plus per-frame glyph strings. A singleton holds the
 * face table, a list of character-code arrays, one array per face. getFaceData replaces each "#NN"
 * whose two-digit index exists in the table with "<fa>". It then builds maxFaceLen frame strings,
 * each with one character per replaced face, cycling through that face's codes. initFace() fills a
 * default table.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Text.RegularExpressions;
using System.Text;

public class CFaceManager
{

    private static CFaceManager instance;
    /// <summary>
    /// Number of frame strings getFaceData produces, whatever the faces' code counts.
    /// </summary>
    public int maxFaceLen = 4;
    public List<int[]> lstFace = new List<int[]>();

    public static CFaceManager getInstance()
    {
        if (instance == null)
        {
            instance = new CFaceManager();
        }
        return instance;
    }

    public static int startAscii = 48;
    public static int oneFaceLen = 4;
    public static int allFace = 15;
    public static int faceChangeFrame = 8;

    /// <summary>
    /// Appends frame modulo each listed face's code count as decimal text; frame 5 with a four-code
    /// face gives "1". The indices must already be valid for lstFace.
    /// </summary>
    public string getFaceList(int frame, List<int> lstImg)
    {
        string msg = string.Empty;
        int nlen = lstImg.Count;
        for (int i = 0; i < nlen; i++)
        {
            msg += (frame % lstFace[lstImg[i]].Length).ToString();
        }

        return msg;

    }

    public void initFace(List<int[]> lstValue)
    {
        lstFace = lstValue;
    }

    /// <summary>
    /// Converts one byte through ASCII encoding and throws for codes outside 0 to 255.
    /// </summary>
    public static string Chr(int asciiCode)
    {
        if (asciiCode >= 0 && asciiCode <= 255)
        {
            System.Text.ASCIIEncoding asciiEncoding = new System.Text.ASCIIEncoding();
            byte[] byteArray = new byte[] { (byte)asciiCode };
            string strCharacter = asciiEncoding.GetString(byteArray);
            return (strCharacter);
        }
        else
        {
            throw new System.Exception("ASCII Code is not valid.");
        }
    }

    public struct TFace
    {
        public string strMsg;
        public List<string> lstFace;
        public int faceCount;
    }

    public CFaceManager.TFace getFaceData(string msg, int faceLen)
    {
        Regex myReg = new Regex("[0-9][0-9]");

        TFace ret = new TFace();
        ret.lstFace = new List<string>();
        ret.faceCount = 0;

        List<int> lstIndex = new List<int>();
        int faceFileIndex = 0;

        int nIndex = msg.IndexOf("#");
        string strIndex = string.Empty;
        while (nIndex != -1)
        {
            // A '#' needs two characters after it; for "#01" at index 0 of a three-character
            // string, 0 + 2 < 3 holds.
            if (nIndex + 2 < msg.Length)
            {
                strIndex = msg.Substring(nIndex + 1, 2);
                // On a two-character string the unanchored pattern still requires both to be
                // digits, so "#1a" stays as text.
                if (myReg.IsMatch(strIndex))
                {
                    faceFileIndex = System.Convert.ToInt32(strIndex);
                    // An index beyond the table leaves the token unchanged in the message and adds
                    // no face.
                    if (lstFace.Count > faceFileIndex)
                    {
                        lstIndex.Add(faceFileIndex);
                        msg = msg.Substring(0, nIndex) + "<fa>" + msg.Substring(nIndex + 3);
                    }

                }
            }

            // Searching resumes after the current position; the inserted "<fa>" contains no '#',
            // so it is never rescanned.
            nIndex = msg.IndexOf("#", nIndex + 1);

        }

        string strFrame = string.Empty;
        int nFrameLen = 4;
        for (int i = 0; i < maxFaceLen; i++)
        {
            strFrame = string.Empty;

            for (int k = 0; k < lstIndex.Count; k++)
            {
                if (lstIndex[k] >= 0 && lstIndex[k] < lstFace.Count)
                {
                    nFrameLen = lstFace[lstIndex[k]].Length;
                    // With the default table, face 2 holds codes 56 to 59, so frame i = 5 picks 5
                    // % 4 = 1, code 57.
                    strFrame += Chr(lstFace[lstIndex[k]][i % nFrameLen]);
                }
            }

            ret.lstFace.Add(strFrame);
        }

        // Equals the number of tokens replaced, which matches the characters in each frame string.
        ret.faceCount = lstIndex.Count;
        ret.strMsg = msg;
        return ret;
    }

    /// <summary>
    /// Fills allFace (15) entries of 4 consecutive codes each, starting at 48, e.g. entry 1 is 52
    /// to 55 and the last, entry 14, is 104 to 107.
    /// </summary>
    public void initFace()
    {
        lstFace = new List<int[]>();

        int lenSum = allFace;
        int[] frame = null;
        int startPos = 0;
        for (int i = 0; i < lenSum; i++)
        {
            startPos = startAscii + oneFaceLen * i;
            frame = new int[oneFaceLen];
            for (int j = 0; j < oneFaceLen; j++)
            {
                frame[j] = startPos + j;
            }
            lstFace.Add(frame);
        }
    }
}
