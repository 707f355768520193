using System;

namespace AWSIoTHttpClient
{
    /// <summary>
    /// AWS IoTとの送信インターフェース
    /// </summary>
    public interface IAWSIoTCommunicable:IDisposable
    {
        /// <summary>
        /// サブスクライブ機能をサポートするか？
        /// </summary>
        bool isSubscribeSupported { get; }

        /// <summary>
        /// AWS IoTへ発行メッセージを送信する。
        /// </summary>
        /// <param name="msg">送信メッセージ</param>
        /// <param name="topic">トピック名</param>
        /// <param name="qos">QoS</param>
        void Publish(string msg, string topic, int qos);
        
        /// <summary>
        /// サブスクライバ登録
        /// </summary>
        /// <param name="OnSubscribe"></param>
        /// <param name="topicList"></param>
        /// <param name="qos"></param>
        void registerSubscribe(Action<int,string, string, DateTime> OnSubscribe, string[] topicList, int qos);

        /// <summary>
        /// サブスクライバ解除
        /// </summary>
        /// <param name="topicList"></param>
        void UnregisterSubscribe(string[] topicList);

        /// <summary>
        /// In HttpClient this is the same as Dispose. Callers may call both Close and Dispose, so a
        /// second release must do nothing.
        /// </summary>
        void Close();
    }
}
