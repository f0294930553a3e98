/*
 * Custom ToolStrip renderer that draws the standard button background and then paints over it with
 * the first color from a List<Color> stored in the button's Tag.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace BoardPrg4.UI.UserControls
{
    public class MyRenderer : ToolStripProfessionalRenderer
    {
        protected override void OnRenderButtonBackground(ToolStripItemRenderEventArgs e)
        {
            // The base background is drawn first, so the fill below covers the default look,
            // including any hover highlight.
            base.OnRenderButtonBackground(e);

            //проверяем рисуем ли кнопку
            System.Windows.Forms.ToolStripButton btn = e.Item as System.Windows.Forms.ToolStripButton;
            if (btn != null)
            {
                //извлекаем данные связанные с кнопкой
                List<Color> colors = (List<Color>)btn.Tag;
                if (colors != null)
                {
                    //задаем прямоугольник размером с кнопку
                    Rectangle shadow = new Rectangle(1, 1, e.Item.Width - 2, e.Item.Height - 2);
                    //создаем кисть для закраски
                    using (Brush shadowBrush = new SolidBrush(colors[0]))
                    {
                        //закрашиваем
                        e.Graphics.FillRectangle(shadowBrush, shadow);
                    }
                }
            }
        }
    }
}
