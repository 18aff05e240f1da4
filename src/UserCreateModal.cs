/*
 * A name entry modal. Start picks the prompt and the default name shown, depending on
 * DataInfoManager.IsNewUser. CreateUser sends the typed name, or a fixed default, to
 * Api.CreateUserData. RenameUser sends a non-empty name to Api.Rename and shows a connecting state
 * until the success callback refreshes info.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 名前入力モーダル
/// </summary>
public class UserCreateModal : MonoBehaviour
{
	[SerializeField]
	InputField inputField;
	[SerializeField]
	Text defaultName;
	[SerializeField]
	Text infoText;

	private void Start()
	{
		//初めてのユーザー作成時とリネーム時での文章を変更
		if (SingletonBehaviour<DataInfoManager>.Instance.IsNewUser)
		{
			infoText.text = "初回ログインの為、ユーザーの登録を行います。\n\n名前を入力してください。（8文字以内）";
			defaultName.text = "警備員";
		}
		else
		{
			infoText.text = "\n名前を入力してください。（8文字以内）";
			defaultName.text = SingletonBehaviour<NetManager>.Instance.userdata.username;
		}
	}

	public void CreateUser()
	{
		//名前の入力が無い場合は"警備員"を登録する
		if (inputField.text == string.Empty)
		{
			// The default is written into the field itself, so the value sent and the value logged
			// match.
			inputField.text = "警備員";
		}
		Api.CreateUserData(inputField.text);
		AppDebug.LogError(inputField.text + "作った");
	}

    /// <summary>
    /// 名前の変更
    /// </summary>
    /// <param name="info"></param>
	public void RenameUser(SetUserInfo info)
	{
		// Unlike CreateUser, an empty field makes RenameUser do nothing, with no default name.
		if (!string.IsNullOrEmpty(inputField.text))
		{
			AppDebug.Log("dslfjlsadjf");
			// Connect(true) is shown before the request and Connect(false) runs only in the
			// success callback; the last argument passed to Api.Rename is null.
			SingletonBehaviour<TransitionManager>.Instance.Connect(true);
			Api.Rename(inputField.text, () =>
			{
				SingletonBehaviour<TransitionManager>.Instance.Connect(false);
				info.UserDataUpdate(null);
			}, null);
		}
	}
}
