/*
 * Holds a reply's code and message, as parsed from its "common" object.
 */
using System;

[Serializable]
public class Common
{
    public string code;             //レスポンスコード
    public string message;          //レスポンスメッセージ

    public override string ToString()
    {
        return code + ":" + message;
    }
}
