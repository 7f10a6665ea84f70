/*
 * Lets the player rename their city through a window with a text field. Button listeners are
 * attached on each open and all removed on close, so they live only as long as one open window.
 */
using UnityEngine;
using UnityEngine.UI;

using Mimenia.SDK;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Plugins;

public class BillboardInterface : WindowBase {
    [SerializeField]
    private Button closeButton;
    [SerializeField]
    private Button okButton;
    [SerializeField]
    private InputField inputField;

    void RenameCity() {
        string newName = inputField.text;
        Player.Current.Entities.GetEntity<EntityCityBillboard>().SetCityName(newName);
        Close();
        Statistics.CityRenamed();
    }

    public override void OnOpen() {
        closeButton.onClick.AddListener(() => {
            Close();
        });
        
        okButton.onClick.AddListener(RenameCity);
        
        base.OnOpen();
    }

    public override void OnClose() {
        // Without this, each reopen would add another handler, and OK would rename the city
        // several times per click.
        closeButton.onClick.RemoveAllListeners();
        okButton.onClick.RemoveAllListeners();
        
        base.OnClose();
    }

    internal static void Show() {
        GUIManager.Instance.GetWindow<BillboardInterface>().Open();
    }
}
