/*
 * Redeems a code by posting it to a server in a coroutine, then applies the reply. A
 * comma-separated reward list is credited to coins, gems or shop products, and any other reply
 * becomes an error message. Results are exposed through isDone, error and redeemTexts, and the
 * optional callback from SetCdKey gets 0 on success or 1 with the message.
 */
using UnityEngine;
using System.Collections;
using System.Text;
using System.Collections.Generic;
using System;

public class KCDKey : MonoBehaviour,IAsync
{
    public static KCDKey Instance;
	private string url = "http://redeem.example/index.php/Index/doExcode"; 
	private string getURL = "http://redeem.example/index.php/Index/doExcode"; 
    private bool _isDone;
    private string _error;
    private string _text;
    private string[] _redeemTexts;
    private Action<int, string> _callback;

    public bool isDone
    {
        get 
        { 
            return _isDone; 
        }
    }

    public string error
    {
        get 
        { 
            return _error;
        }
    }

    public string[] redeemTexts
    {
        get 
        { 
            return _redeemTexts;
        }
    }

    public string cdKey
    {
        set
        {
            // Setting cdKey starts the same request but leaves any earlier callback in place.
            StartCoroutine(SetCDKey(value));
        }
    }

    public void SetCdKey(string cdKey, Action<int, string> callback)
    {
        _callback = callback;
        StartCoroutine(SetCDKey(cdKey));
    }

    private IEnumerator SetCDKey(string code)
    {
        _isDone = false;
        // The code goes out as a UTF-8 form body such as code=ABC, and supplying a body makes WWW
        // send a POST.
        string urlParams = string.Format("code={0}", code);

        WWW www = new WWW(url, Encoding.UTF8.GetBytes(urlParams));
        yield return www;
        _error = www.error;
        _text = www.text;
        if (string.IsNullOrEmpty(www.error))
        {
            Analyze(www.text);
        }
        else
        {
            // On a transport failure the raw error is replaced by a fixed network-error message
            // and Analyze is not run.
            _error = "网络错误";
        }
        _isDone = true;
    }

    private void Analyze(string text)
    {
        // Example: the reply coin:100,gem:5,12:1 yields redeemTexts
        // coinPack2,100,stonePack2,5,product 12's icon name,1, adds 100 coins and 5 stones, and
        // buys one of product 12; IDs with no product are skipped.
        if (text.Contains(","))          //需要返回多个兑换码时可以通过逗号，分隔开  3,2,1
        {

            List<string> redeemList = new List<string>();
            string[] result = text.Split(',');
            for (int i = 0; i < result.Length; i++)
            {
                string[] temp = result[i].Split(':');
                if (temp[0] == "coin")
                {
                    redeemList.Add("coinPack2");
                    redeemList.Add(temp[1]);
                    KGameState.Coin += KUtils.ToInt(temp[1]);
                }
                else if (temp[0] == "gem")
                {
                    redeemList.Add("stonePack2");
                    redeemList.Add(temp[1]);
					KGameState.Stone += KUtils.ToInt(temp[1]);
                }
                else
                {
                    KShopProduct product = KShop.Instance.GetProductByID(KUtils.ToInt(temp[0]));
                    if (product)
                    {
                        redeemList.Add(product.iconName);
                        redeemList.Add(temp[1]);
                        product.Buy(KUtils.ToInt(temp[1]));
                    }
                }
            }


            // Every branch adds a name and an amount together, so the array length is always even.
            _redeemTexts = redeemList.ToArray();
            if (_callback != null)
            { 
                _callback(0, string.Empty);
            }
        }
        else
        {
            // A reply without a comma is read as a status code from 1 to 5, and anything else maps
            // to the unknown-error message, so a single reward with no comma also lands here.
            switch (text)
            {
                case "1": _error = "兑换码为空"; break;
                case "2": _error = "兑换码不存在"; break;
                case "3": _error = "兑换码已经使用"; break;
                case "4": _error = "兑换码已经过期"; break;
                case "5": _error = "数据库未连接"; break;
                default: _error = "未知错误"; break;
            }
            if (_callback != null)
            { 
                _callback(1, _error); 
            }
        }
    }

    void Awake()
    {
        Instance = this;
    }

    void Update()
    {
        if (_isDone && string.IsNullOrEmpty(_text))
        {
            Analyze(_text);
            _text = null;
        }

    }

}
