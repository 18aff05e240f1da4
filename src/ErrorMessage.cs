/// <summary>
/// Japanese texts ResponseCommon shows for response codes 603 and 510.
/// </summary>
public class ErrorMessage
{
    //名前にNGワードが含まれています
    public const string NGWORD = "名前にNGワードが含まれています";

    //トークンが切れました。\nタイトルに戻ります。
    public const string AUTHFAILD = "トークンが切れました。\nタイトルに戻ります。";
}
