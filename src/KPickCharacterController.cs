/*
 * Drives the pick scene. Start registers this object as the KNGUIController instance, restarts the
 * background music and places every family player model in a row. It then moves the main camera
 * along the "camera" path of a copied path camera, keeping it aimed at a target object. When the
 * camera tween completes, onCameraComplete opens the pick widget, so the widget appears only after
 * the camera move.
 */
using UnityEngine;
using System.Collections.Generic;

using Holoville.HOTween;
using Holoville.HOTween.Path;
using Holoville.HOTween.Core;

/// <summary>
/// 挑选角色的控制器.
/// </summary>
public class KPickCharacterController : KNGUIController
{

    /// <summary>
    /// Family index the row is centred on; it is subtracted from each pair index when placing
    /// models.
    /// </summary>
    public int currentIndex;

    private float _playerOffset;

    private KShopPlayer[] _playerArr;

    private Transform[] _playerTrans;
    private Transform _playerAnchor;

    private GameObject go;
    private Transform target;

    /// <summary>
    /// Extra x shift given to the second model of each pair.
    /// </summary>
    public float playerOffset = 2f;

    /// <summary>
    /// Starts at 1 so the first model, in pair 0, does not match it and gets no extra shift.
    /// </summary>
    private int _lastIndex = 1;

    private int _nowIndex = 1;

    /// <summary>
    /// 只打开挑选角色的widget
    /// </summary>
    private void openPick()
    {
        CreateWidget("KPickCharacherWidget");
    }

    private static Dictionary<string, int> gw;
    // 角色初始化
    private void playerInit()
    {
        this._playerArr = KShop.Instance.GetFamilyPlayers();

        // 当前角色
        string me = KUser.selectPlayer;

        if (_playerArr != null && _playerArr.Length > 0)
        {
            // 角色实例化
            this._playerTrans = new Transform[_playerArr.Length];

            this._playerAnchor = KNGUIUtils.CreateModel(go, Vector3.zero, Vector3.zero, Vector3.one, this.go.transform);


            for (int i = 0; i < this._playerTrans.Length; i++)
            {
                // Example: i=0 is pair 0 against last 1, so no shift; i=1 matches pair 0 and
                // shifts by playerOffset. i=2 starts pair 1 unshifted and i=3 shifts again, so
                // each odd entry sits playerOffset beyond its partner.
                this._nowIndex = i / 2;
                if (this._nowIndex == this._lastIndex)
                {
                    this._playerOffset = this.playerOffset;
                }
                else
                {
                    this._playerOffset = 0;
                }

                Transform tran = KPlayerManager.Instance.GetPlayerModelWithAdvance(this._playerArr[i].itemName).transform;
                // x is playerPos.x + (pair - currentIndex) * configured offset + shift. With
                // currentIndex 0, offset 5 and playerOffset 2, entry 3 sits at playerPos.x + 7.
                Vector3 pos = KPickCharacterCfg.Instance.playerPos + new Vector3((i / 2 - this.currentIndex) * KPickCharacterCfg.Instance.playerOffset + this._playerOffset, 0, 0);
                this._playerTrans[i] = KNGUIUtils.ChangeTransform(tran, pos, KPickCharacterCfg.Instance.rot, KPickCharacterCfg.Instance.pScale, this._playerAnchor);

                this._lastIndex = i / 2;
            }


            //幽灵的特殊处理。不在shop表的playerlist里。（测试人员抓bug遇到的）
            Transform tran0 = KPlayerManager.Instance.GetPlayerModelWithAdvance("Player_13").transform;
            // Player_13 is placed at pair slot 4 with twice playerOffset, outside the shop list
            // loop.
            Vector3 pos0 = KPickCharacterCfg.Instance.playerPos + new Vector3((4 - this.currentIndex) * KPickCharacterCfg.Instance.playerOffset + this.playerOffset * 2, 0, 0);
            KNGUIUtils.ChangeTransform(tran0, pos0, KPickCharacterCfg.Instance.rot, KPickCharacterCfg.Instance.pScale, this._playerAnchor);

            
        }
    }


    /// <summary>
    /// Runs on every camera tween update to keep the camera facing the target.
    /// </summary>
    public void onCameraUpdate()
    {
        // 相机始终看向
        Camera.main.transform.LookAt(this.target);
    }

    /// <summary>
    /// Callback to execute when the animation stops.
    /// </summary>
    public void onCameraComplete()
    {
        // 打开挑选角色的界面
        this.openPick();
    }


    private void Start()
    {
        // Registered first so that CreateWidget calls go through this controller.
        KNGUIController.Instance = this;





        // 设置一次背景音乐
        KSoundManager.StopMusic();
        KBGMPlayManager.Instance.PlayBGMusic("BGM01");

        // This empty object parents the model anchor.
        go = new GameObject();
        // 角色实例化
        this.playerInit();

        if (this.target == null)
        {
            this.target = new GameObject("lookTarget").transform;
        }
        PathCamera pc = KGameSource.Instance.GetPathCameraByName("pathCamera 8");

        // 相机设置
        if (pc)
        {
            PathCamera pc2 = Instantiate(pc) as PathCamera;

            HOPath[] paths = pc2.GetComponentsInChildren<HOPath>();
            HOPath cameraPath = null;
            HOPath targetPath = null;
            // Paths are found by child name; a path stays null if no child has that name.
            foreach (HOPath path in paths)
            {
                switch (path.name)
                {
                    case "camera":
                        cameraPath = path;
                        break;
                    case "target":
                        targetPath = path;
                        break;
                }
            }

            if (pc2.beginCamera)
            {
                Camera.main.transform.position = cameraPath.transform.position;
            }

            if (pc2.beginTarget)
            {
                this.target.transform.position = targetPath.transform.position;
            }

            // Aims the camera once before the tween's first update.
            this.onCameraUpdate();

            HOTween.To(Camera.main.transform,
                pc2.camera.durationTime,
                HoTweenConfig.GetTweenParms(pc2.camera)
                    .Prop("position", cameraPath.MakePlugVector3Path())
                    .OnUpdate(this.onCameraUpdate)
                    .OnComplete(this.onCameraComplete));


            if (pc2.animationTarget)
            {
                HOTween.To(this.target,
                  pc2.target.durationTime,
                  HoTweenConfig.GetTweenParms(pc2.target)
                  .Prop("position", targetPath.MakePlugVector3Path()));

                // The copy is destroyed after both tweens are set up from its paths.
                Destroy(pc2.gameObject);
            }
        }



    }
}
