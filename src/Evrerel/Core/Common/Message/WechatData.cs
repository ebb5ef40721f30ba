/*
 * Holds one template field as a value plus display color. The shorter constructors chain down to a
 * fixed default color, and the parameterless one gives an empty value.
 */
namespace Evrerel.Core.Common.Message
{
    /// <summary>
    /// 微信模板消息属性
    /// </summary>
    public class WechatData
    {
        public string value { get; set; }
        public string color { get; set; }

        public WechatData(string value, string color)
        {
            this.value = value;
            this.color = color;
        }
        public WechatData(string value):this(value,"#173177")
        {

        }
        /// <summary>
        /// A public parameterless constructor lets JsonSerializer build instances before setting
        /// value and color.
        /// </summary>
        public WechatData():this("")
        {

        }
    }
}
