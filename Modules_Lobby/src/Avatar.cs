/*
 * Wraps an avatar image node. The constructor finds the frame image, the optional VIP badge and
 * mask children, and loads default sprites from an ObjectCache on the same node. BindData chooses
 * what to show for a path: either a sprite already held by AvatarUtils, or the gender default
 * while DownloadTexture fetches the image. The downloaded image is cached in AvatarUtils and
 * applied only if that path is still the bound one. Other methods toggle the frame, VIP badge,
 * game icon and mask, and play a short move-out-and-back tween.
 */
using DG.Tweening;
using ValleZo;
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Lobby
{
public class Avatar
{
    /// <summary>
    /// The constructor looks up these four sprite names in the ObjectCache; if the node has no
    /// ObjectCache, all four default sprites stay null.
    /// </summary>
    private string _avatarMSpriet = "base_avatar_m_b";
    private string _avatarFSpriet = "base_avatar_f_b";
    private string _avatarFrameSprite = "base_avatar_frame_b";
    private string _gameIconSpriteName = "base_game_icon";
    private Image _avatarImage = null;
    private Sprite _defaultMaleSprite = null;
    private Sprite _defaultFemaleSprite = null;
    private Sprite _gameIconSprite = null;
    private Image _avatarFrameImage = null;
    private Sprite _defaultAvatarFrameSprite = null;
    private Transform _vipIcon = null;
    private Text _vipLevel = null;
    private ObjectCache _assetCache = null;
    private Transform _avatarMask = null;
    /// <summary>
    /// Holds the path from the latest BindData call; download callbacks compare against it so that
    /// a slow download for an older path cannot replace a newer avatar.
    /// </summary>
    private string _path = string.Empty;
    private Transform _avatarTransform = null;
    public Transform transform
    {
        get { return _avatarTransform; }
        set { _avatarTransform = value; }
    }
    public GameObject gameObject
    {
        get
        {
            return transform.gameObject;
        }
    }
    
    /// <summary>
    /// Expects t to carry an Image and a child named avatar_frame with an Image, or this throws;
    /// vipIcon, its vipLevel Text and avatarMask are optional.
    /// </summary>
    public Avatar(Transform t)
    {
        _avatarTransform = t;
        _avatarImage = transform.GetComponent<Image>();
        _avatarFrameImage = transform.Find("avatar_frame").GetComponent<Image>();
        _assetCache = transform.GetComponent<ObjectCache>();

        if (_assetCache != null)
        {
            _defaultMaleSprite = _assetCache.GetSprite(_avatarMSpriet);
            _defaultFemaleSprite = _assetCache.GetSprite(_avatarFSpriet);
            _defaultAvatarFrameSprite = _assetCache.GetSprite(_avatarFrameSprite);
            _gameIconSprite = _assetCache.GetSprite(_gameIconSpriteName);
        }

        _vipIcon = transform.Find("vipIcon");
        if (_vipIcon != null)
        {
            _vipLevel = _vipIcon.Find("vipLevel").GetComponent<Text>();
        }

        _avatarMask = transform.Find("avatarMask");
    }

    /// <summary>
    /// Hides the previous VIP badge and uses vipIconNode instead; a non-null node must have a
    /// vipLevel child with a Text, and with null, later ShowVipIcon calls do nothing.
    /// </summary>
    public void ResetVipIconTr(Transform vipIconNode)
    {
        if (_vipIcon != null)
        {
            _vipIcon.gameObject.SetActive(false);
        }
        _vipIcon = vipIconNode;
        if (_vipIcon != null)
        {
            _vipLevel = _vipIcon.Find("vipLevel").GetComponent<Text>();
        }
    }

    /// <summary>
    /// Frame visibility and the VIP badge are set before the sprite, so they apply even when the
    /// sprite arrives later from a download. Only a cache miss starts a download; the gender
    /// default is shown meanwhile and stays if the download fails.
    /// </summary>
    public void BindData(string path,string gender="f",bool isShowFrame = true,int vipLevel=0)
    {
        _path = path;
        _avatarFrameImage.gameObject.SetActive(isShowFrame);
        ShowVipIcon(vipLevel);
        if (string.IsNullOrEmpty(path))
        {
            LoadDefaultAvatar(gender);
        }
        else
        {
            if (Singleton<AvatarUtils>.Instance.CheckAvatarSpriteIsExist(path))
            {
                _avatarImage.sprite = Singleton<AvatarUtils>.Instance.GetCacheAvatarSprite(path);
            }
            else
            {
                LoadDefaultAvatar(gender);
                DownloadTexture(path, s =>
                {
                    // Skips the result if BindData has since been called with another path, e.g. a
                    // reused node rebound to path B before the image for path A arrived.
                    if (_path == path)
                    {
                        if (_avatarImage == null) return;
                        _avatarImage.sprite = s;
                    }
                });
            }
        }
    }

    /// <summary>
    /// The badge shows only for levels above zero, e.g. 3 shows "3" and 0 hides it; the text is
    /// written either way.
    /// </summary>
    public void ShowVipIcon(int vipLevel)
    {
        if (_vipIcon != null)
        {
            _vipIcon.gameObject.SetActive(vipLevel > 0);
            _vipLevel.text = StringUtils.ToString(vipLevel);
        }
    }

    /// <summary>
    /// Leaves _path unchanged, so a download still pending for the bound path replaces this icon
    /// when it completes.
    /// </summary>
    public void ShowGameIcon(bool isShowFrame = true)
    {
        _avatarFrameImage.gameObject.SetActive(isShowFrame);
        _avatarImage.sprite = _gameIconSprite;
    }

    /// <summary>
    /// A non-null defaultFrame also replaces the stored frame sprite for later use; the bind then
    /// shows the frame and hides the VIP badge, since vipLevel stays at 0.
    /// </summary>
    public void LobbyAvatarBindData(string path, string gender = "f" ,Sprite defaultFrame = null)
    {
        if (defaultFrame != null)
        {
            _defaultAvatarFrameSprite = defaultFrame;
            _avatarFrameImage.sprite = _defaultAvatarFrameSprite;
        }
        BindData(path,gender);
    }

    /// <summary>
    /// The request goes to the CDN form of path, but the sprite is cached under the raw path, which
    /// is the key BindData looks up. The callback runs before caching, so the caller gets the
    /// sprite first.
    /// </summary>
    private void DownloadTexture(string path,System.Action<Sprite> callback = null,System.Action failcall = null)
    {
        DownloadHelper.Instance.DownloadTexture(NetUtils.FormatCdnUrl(path),(texture,resUrl) =>
        {
            if (texture != null)
            {
                // The pivot is at the centre and the rect covers the whole texture.
                Sprite s = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                if (callback != null)
                    callback(s);
                Singleton<AvatarUtils>.Instance.CacheAvatarSprite(path,s);
            }
            else
            {
                if (failcall != null)
                {
                    failcall();
                }
            }
        });
    }

    private void LoadDefaultAvatar(string gender)
    {
        if(_avatarImage == null) return;
        // Only the exact string "f" selects the female default; any other value, null included,
        // gives the male one.
        if ("f".Equals(gender))
        {
            _avatarImage.sprite = _defaultFemaleSprite;
        }
        else
        {
            _avatarImage.sprite = _defaultMaleSprite;
        }
    }

    public Sprite GetAvatarSprite()
    {
        return _avatarImage.sprite;
    }
    
    // 控制隐藏背面蒙版
    public void SetAvatarMaskActive(bool isActive)
    {
        if (_avatarMask != null)
        {
            _avatarMask.gameObject.SetActive(isActive);
        }
    }
    
    // 百人场动雀效果中的头像动画
    public void PlayHundredBetAnim(float offsetX,float offsetY,float animTime,System.Action succeCallback = null)
    {
        // Moves to (offsetX, offsetY) in local space over half of animTime, then back to the local
        // origin over the other half, linearly; e.g. animTime 0.4 gives 0.2 s each way. The node
        // ends at its parent's origin wherever it started, and succeCallback runs after both
        // moves.
        var animSeq = DOTween.Sequence();
        animSeq.Append(transform.DOLocalMove(new Vector2(offsetX, offsetY), animTime * 0.5f));
        animSeq.Append(transform.DOLocalMove(Vector2.zero, animTime * 0.5f));
        animSeq.AppendCallback(() =>
        {
            if(succeCallback != null) succeCallback();
        });
        animSeq.SetEase(Ease.Linear);
        animSeq.PlayForward();
    }
}
}
