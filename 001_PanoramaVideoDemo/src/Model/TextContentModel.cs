/*
 * Describes one text element: the string, its font size and colour, a background colour and a
 * maximum field width.
 */
using UnityEngine;

namespace PanoramaVideoDemo.Model
{
    /// 代表ㄧ個文字內容的模型
    public class TextContentModel
    {
        /// 無參數的建構子，在序列化和反序列化的時候使用
        public TextContentModel()
        {
            //預設的值
            this.textColor = Color.white;
            // Text defaults to white on the transparent constant; size and width stay 0 until set.
            this.textBackgroundColor = AppConstant.COLOR_TRANSPARENT;  
        }


        //顯示的文字
        public string text { get; set; }
        //顯示字體顏色
        public Color textColor { get; set; }
        //顯示字體大小
        public int textSize { get; set; }
        //背景色
        public Color textBackgroundColor { get; set; }

        //最大文字區域寬度
        public int textFieldWidth { get; set; }  
    }
}
