/*
 * Keeps a static, client-side cache of mail items and wraps the mail HTTP endpoints for listing,
 * deleting, marking read and claiming rewards. Each request builds a WWWForm, attaches a callback
 * and hands the request to the event center under "EventNames.HttpPost". The callback treats
 * return code 0 as success, updates the cache or the paging fields, then runs the caller's success
 * or failure action. Page 1 is merged at the front of the cache and later pages are appended, and
 * both replace any cached item with the same id. The paging fields are shared static state that
 * list responses and deletions overwrite.
 */
using System;
using System.Collections.Generic;
using DummyWorld;
using LitJson;
using UnityEngine;

namespace Modules_Lobby
{
    public class MailInfo
    {
        /// <summary>
        /// Shared by all callers and kept by id: the first page sits at the front and later pages
        /// follow in the order they were loaded.
        /// </summary>
        private static List<MailItemData> mailList = new List<MailItemData>();
        /// <summary>
        /// 1-based page that ReqMailList sends; ReqDelMail recomputes it from the cache size.
        /// </summary>
        public static int currentPage = 1;
        /// <summary>
        /// Overwritten from the response's "pageCount" on every successful list request; used to
        /// turn the cache size into page counts.
        /// </summary>
        public static int pageSize = 10;
        /// <summary>
        /// Overwritten from the response's "total" on every successful list request.
        /// </summary>
        public static int totalCount = 50;

        /// <summary>
        /// 请求首页邮件数据
        /// </summary>
        /// <param name="succeCallback"></param>
        /// <param name="failCallback"></param>
        public static void ReqMailListFirstPage(Action succeCallback = null, Action failCallback = null)
        {
            // Always asks for page 1, whatever currentPage holds, so newly arrived mail is merged
            // at the front without dropping pages already loaded.
            var reqData = new HTTPReqData();
            reqData.url = "mail/list";
            var form = new WWWForm();
            form.AddField("page", 1);
            reqData.wwwForm = form;
            reqData.callback = (retCode, jsonData) =>
            {
                if( retCode == 0 )
                {
                    totalCount = StringUtils.ToInt(jsonData["info"]["total"]);
                    pageSize = StringUtils.ToInt(jsonData["info"]["pageCount"], 10);
                    // The "list" node is turned back into a JSON string and mapped by LitJson into
                    // MailItemData, so that class's public field names must match the JSON keys.
                    var list = JsonMapper.ToObject<List<MailItemData>>(StringUtils.ToString(jsonData["info"]["list"]));
                    AddFirstPageMails(list);
                    succeCallback?.Invoke();
                }
                else
                {
                    failCallback?.Invoke();
                }
            };
            // The request is only dispatched here; the callback runs later, so the cache and
            // paging fields are unchanged when this method returns.
            EventCenter.Invoke("EventNames.HttpPost", reqData);
        }
        
        
        /// <summary>
        /// 请求邮件数据
        /// </summary>
        /// <param name="succeCallback"></param>
        /// <param name="failCallback"></param>
        public static void ReqMailList(Action succeCallback = null, Action failCallback = null)
        {
            // Page 0 is what ReqDelMail stores once the cache is empty (ceil(0/10) = 0), so it is
            // sent as page 1.
            if( currentPage == 0 )
                currentPage = 1;
            var reqData = new HTTPReqData();
            reqData.url = "mail/list";
            var form = new WWWForm();
            form.AddField("page", currentPage);
            reqData.wwwForm = form;
            reqData.callback = (retCode, jsonData) =>
            {
                if( retCode == 0 )
                {
                    totalCount = StringUtils.ToInt(jsonData["info"]["total"]);
                    pageSize = StringUtils.ToInt(jsonData["info"]["pageCount"], 10);
                    var list = JsonMapper.ToObject<List<MailItemData>>(StringUtils.ToString(jsonData["info"]["list"]));
                    // Appends after what is cached; this method does not advance currentPage.
                    AddMails(list);
                    succeCallback?.Invoke();
                }
                else
                {
                    failCallback?.Invoke();
                }
            };
            EventCenter.Invoke("EventNames.HttpPost", reqData);
        }

        /// <summary>
        /// 删除邮件（all: 是否全部删除,mailIds邮件id）
        /// </summary>
        public static void ReqDelMail(string mailIds, Action succeCallback = null, Action failCallback = null)
        {
            var reqData = new HTTPReqData();
            reqData.url = "mail/del";
            var form = new WWWForm();
            // "all" = 0 deletes only the listed ids; mailIds is the comma-separated text that
            // DelMails splits again on success.
            form.AddField("all", 0);
            form.AddField("mailIds", mailIds);
            reqData.wwwForm = form;
            reqData.callback = (retCode, jsonData) =>
            {
                if( retCode == 0 )
                {
                    DelMails(mailIds);
                    // Points currentPage at the last page the remaining cache fills: 23 mails with
                    // pageSize 10 gives ceil(2.3) = 3, and an empty cache gives 0.
                    currentPage = (int) Math.Ceiling((float) GetMailList().Count / pageSize);
                    succeCallback?.Invoke();
                }
                else
                {
                    failCallback?.Invoke();
                }
            };
            EventCenter.Invoke("EventNames.HttpPost", reqData);
        }
        
        /// <summary>
        /// 删除全部邮件
        /// </summary>
        public static void DelAllMail( Action succeCallback = null, Action failCallback = null)
        {
            var reqData = new HTTPReqData();
            reqData.url = "mail/del";
            var form = new WWWForm();
            // "all" = 1 sends no ids; on success only the caller's callback runs and the local
            // cache is left as it is.
            form.AddField("all", 1);
            reqData.wwwForm = form;
            reqData.callback = (retCode, jsonData) =>
            {
                if( retCode == 0 )
                {
                    succeCallback?.Invoke();
                }
                else
                {
                    failCallback?.Invoke();
                }
            };
            EventCenter.Invoke("EventNames.HttpPost", reqData);
        }


        /// <summary>
        /// 标记已读（all: 是否全部, mailId:邮件id）
        /// </summary>
        public static void MailRead(int mailId, byte isAll, Action succeCallback = null, Action failCallback = null)
        {
            var reqData = new HTTPReqData();
            reqData.url = "mail/read";
            var form = new WWWForm();
            // isAll goes out as the "all" flag and the single id as "mailIds"; MailItem passes 0
            // to mark one mail.
            form.AddField("all", isAll);
            form.AddField("mailIds", mailId);
            reqData.wwwForm = form;
            reqData.callback = (retCode, jsonData) =>
            {
                if( retCode == 0 )
                {
                    succeCallback?.Invoke();
                }
                else
                {
                    failCallback?.Invoke();
                }
            };
            EventCenter.Invoke("EventNames.HttpPost", reqData);
        }

        /// <summary>
        /// 请求领取邮件奖励
        /// </summary>
        /// <param name="mailId"></param>
        public static void MailReceiveReward(int mailId, Action<RewardDatas> succeCallback = null, Action failCallback = null)
        {
            var reqData = new HTTPReqData();
            reqData.url = "mail/receive_reward";
            var form = new WWWForm();
            form.AddField("mailId", mailId);
            reqData.wwwForm = form;
            reqData.callback = (retCode, jsonData) =>
            {
                if( retCode == 0 )
                {
                    // The reward string from the response is wrapped in a new RewardDatas for the
                    // success callback; the cached MailItemData is not touched here.
                    RewardDatas rewards = new RewardDatas(StringUtils.ToString(jsonData["info"]["reward"]));
                    succeCallback?.Invoke(rewards);
                }
                else
                {
                    failCallback?.Invoke();
                }
            };
            EventCenter.Invoke("EventNames.HttpPost", reqData);
        }

        /// <summary>
        /// 添加第一页邮件
        /// </summary>
        /// <param name="list"></param>
        public static void AddFirstPageMails(List<MailItemData> list)
        {
            // Walks the page backwards and inserts each new item at index 0, so page [A, B, C]
            // ends up as A, B, C ahead of the older mail; an id already cached is replaced where
            // it stands.
            for( int i = list.Count - 1; i >= 0; i-- )
            {
                MailItemData data = list[i];
                // Linear search per incoming item, so a merge costs about page size times cache
                // size.
                int index = mailList.FindIndex(item => item.id == data.id);
                if( index > -1 )
                {
                    mailList[index] = data;
                }
                else
                {
                    mailList.Insert(0, data);
                }
            }
        }
        
        /// <summary>
        /// 添加获取的邮件
        /// </summary>
        /// <param name="list"></param>
        public static void AddMails(List<MailItemData> list)
        {
            // Walks forwards and appends, keeping server order after the cached mail; an id
            // already cached is replaced in place instead of being added twice.
            for( int i = 0; i < list.Count; i++ )
            {
                MailItemData data = list[i];
                int index = mailList.FindIndex(item => item.id == data.id);
                if( index > -1 )
                {
                    mailList[index] = data;
                }
                else
                {
                    mailList.Add(data);
                }
            }
        }

        /// <summary>
        /// 删除邮件
        /// </summary>
        /// <param name="id"></param>
        public static void DelMail(int id)
        {
            // An id that matches no cached item is ignored.
            int index = mailList.FindIndex(item => item.id == id);
            if( index > -1 )
            {
                mailList.RemoveAt(index);
            }
        }


        /// <summary>
        /// 删除邮件
        /// </summary>
        /// <param name="ids"></param>
        public static void DelMails(string ids)
        {
            // A null or empty id string deletes nothing.
            if( string.IsNullOrEmpty(ids) )         return;
            string[] result = ids.Split(',');
            for( int i = 0; i < result.Length; i++ )
            {
                // Each comma-separated piece is parsed with -1 given as the second argument, and
                // DelMail skips any id that is not cached.
                int id = StringUtils.ToInt(result[i],-1);
                DelMail(id);
            }
          
        }

        /// <summary>
        /// Only the list and currentPage are reset; pageSize and totalCount keep the last values
        /// from the server.
        /// </summary>
        public static void ClearAllMail()
        {
            currentPage = 1;
            if( mailList != null )
            {
                mailList.Clear();
            }
        }


        /// <summary>
        /// 获取当前list页总数
        /// </summary>
        public static int GetCurrentByListCount()
        {
            if( mailList != null && mailList.Count > 0 )
            {
                // Number of pages the cache fills, e.g. 21 items with pageSize 10 gives 3; an
                // empty or null list counts as 1 page.
                return Mathf.CeilToInt(mailList.Count / (float) pageSize);
            }

            return 1;
        }

        /// <summary>
        /// 获取邮件列表
        /// </summary>
        /// <returns></returns>
        public static List<MailItemData> GetMailList()
        {
            if( mailList != null )
            {
                // Returns the live list, not a copy, so changes made by callers change the cache.
                return mailList;
            }

            return mailList = new List<MailItemData>();
        }

        /// <summary>
        /// Resets all the static state from an instance; totalCount goes to 0, not its initial 50.
        /// </summary>
        public void ClearData()
        {
            mailList = new List<MailItemData>();
            currentPage = 1;
            pageSize = 10;
            totalCount = 0;
        }
    }

    
    //邮件数据
    public class MailItemData
    {
        public int id; //邮件唯一标识
        public int type; //邮件类型
        public string title; //邮件标题
        public string brief; //邮件简介
        public string sender; //邮件发送者
        public int isRead; //是否已读 0:未读 1:已读
        public int isReward; //是否有附件 0:无 1：有
        public long createdAt; //邮件的发送时间
        public long expireDay; //过期时间
        public string text; //邮件内容
        public string img; //可带图片链接
        public string reward; //奖励信息
        public int rewardStatus; // 附件领取状态 0未领取 1已领取
        public JumpActionItem action; //执行跳转程序

        /// <summary>
        /// Built from reward on the first GetRewardDatas call and reused after that, so later
        /// changes to reward are not picked up.
        /// </summary>
        private RewardDatas rewards;
        public RewardDatas GetRewardDatas()
        {
            if( rewards == null )
            {
                rewards = new RewardDatas(reward);
            }
            return rewards;
        }
        
        /// <summary>
        /// True for unread mail, or for mail that has an attachment not yet claimed; MailItem uses
        /// it to choose the highlighted style.
        /// </summary>
        public bool IsUnReadOrUnReceive()
        {
            return isRead == 0 || (isReward == 1 && rewardStatus == 0);
        }
     }
}
