using System.Collections.Generic;
using UnityEngine;
using com.SoltaTra.Model;

/// <summary>
/// Modal window that buys the chapter marked Selected: shows its price and the purchase notes,
/// sends a code to the phone number given and buys with that number and code. Bought ids
/// unlock their chapters; closing clears Selected.
/// </summary>
public class PurchaseChapterView : MonoBehaviour
{
    private CHScreen screen;
    private CHResources resources;

    private Chapter chapter;
    private int contentType;

    private GUIStyle windowStyle;
    private GUIStyle textStyle;
    private GUIStyle closeStyle;
    private GUIStyle getCodeStyle;
    private GUIStyle buyStyle;

    private string phone = string.Empty;
    private string authCode = string.Empty;

    private static List<Chapter>[] Lists
    {
        get { return new List<Chapter>[] { ContentsHelper.ObjectCards, ContentsHelper.WordCards, ContentsHelper.Cartoons }; }
    }

    private void Start()
    {
        screen = new CHScreen();
        resources = new LocalResources("Interface/Menu");

        // The content type is the list the chapter is in, as ChapterType counts them.
        for (int i = 0; i < Lists.Length && chapter == null; i++)
        {
            chapter = Lists[i].Find((m) => m.Selected);
            contentType = i;
        }

        windowStyle = new GUIStyle();
        windowStyle.normal.background = resources.GetTexture2D("purchase");
        textStyle = new GUIStyle();
        textStyle.wordWrap = true;
        textStyle.normal.textColor = Color.white;
        closeStyle = new GUIStyle();
        closeStyle.normal.background = resources.GetTexture2D("close");
        getCodeStyle = new GUIStyle();
        getCodeStyle.normal.background = resources.GetTexture2D("getCode");
        buyStyle = new GUIStyle();
        buyStyle.normal.background = resources.GetTexture2D("buy");
    }

    private void OnGUI()
    {
        screen.Recalc();
        textStyle.fontSize = screen.FontSizeNonScale(40);

        GUI.ModalWindow(0, screen.DesignRect(524, 318, 1000, 900), DrawWindow, string.Empty, windowStyle);
    }

    private void DrawWindow(int id)
    {
        Basics basics = EarlyLearningHelper.Basics;
        // DiscountRate is the percentage of the chapter price to pay; 0 means no discount.
        float price = basics.DiscountRateInt > 0 ? basics.ChapterPriceInt * basics.DiscountRateInt / 100f : basics.ChapterPriceInt;

        if (GUI.Button(screen.CanvasRectNonScale(880, 20, 100, 100), string.Empty, closeStyle))
        {
            SoundPlayer.Player.Click();
            Close();
        }

        GUI.Label(screen.CanvasRectNonScale(60, 120, 880, 200), basics.PurchaseNotes, textStyle);
        GUI.Label(screen.CanvasRectNonScale(60, 330, 880, 80), "价格 Price: " + price.ToString("0.##"), textStyle);

        phone = GUI.TextField(screen.CanvasRectNonScale(60, 440, 560, 100), phone);
        if (GUI.Button(screen.CanvasRectNonScale(640, 440, 300, 100), string.Empty, getCodeStyle) && CheckPhone())
        {
            APIQueryHelper.SengSMS(phone, (result) => {
                if (result != null)
                {
                    SDKEvents.InfoTipsHandle("验证码已发送！\nThe code has been sent!");
                }
            });
        }

        authCode = GUI.TextField(screen.CanvasRectNonScale(60, 570, 560, 100), authCode);
        if (GUI.Button(screen.CanvasRectNonScale(350, 720, 300, 120), string.Empty, buyStyle) && CheckPhone())
        {
            // An unpaid answer comes back as null after the server's error is shown as a tip, and
            // the chapter stays locked.
            APIQueryHelper.ContentPurchase(phone, authCode, chapter.Id.ToString(), contentType, (ids) => {
                if (ids != null)
                {
                    Unlock(ids);
                    Close();
                }
            });
        }
    }

    private bool CheckPhone()
    {
        SoundPlayer.Player.Click();
        if (string.IsNullOrEmpty(phone))
        {
            SDKEvents.InfoTipsHandle("请输入手机号码！\nPlease enter your phone number!");
            return false;
        }
        return true;
    }

    private void Unlock(List<string> ids)
    {
        foreach (List<Chapter> list in Lists)
        {
            foreach (Chapter item in list)
            {
                if (ids.Contains(item.Id.ToString()))
                {
                    item.Locked = false;
                }
            }
        }
    }

    private void Close()
    {
        chapter.Selected = false;
        Destroy(this);
    }
}
