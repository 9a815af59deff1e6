/*
 * Hit tests of screen points in pixels. The InRange overload with explicit bounds measures y from
 * the top of the screen by flipping the bottom-up input. The Rect overload compares raw
 * coordinates with no flip. InRangeRatio turns a fractional rect into pixels and uses the flipping
 * test.
 */
using UnityEngine;

public class CScreenLimit  {

    static float asp = 1f;   
    /// <summary>
    /// 方法一
    /// 传入屏幕坐标
    /// 判断是否触碰区域                                                                                                 
    /// </summary>
    /// <param name="point"></param>
    /// <returns></returns>
    public static bool InRange(Vector3 point, float x, float y, float width, float height)
    {
        // Converts a bottom-up screen y to top-down: on a 1080-high screen, y 100 becomes 980.
        point.y = Screen.height - point.y;
        // The bounds are strict, so a point lying exactly on an edge counts as outside.
        if (point.x > x && point.x < x + width && point.y > y && point.y < y + height)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// 重载InRange(point, x, y, width, height)
    /// </summary>
    /// <param name="point">屏幕坐标</param>
    /// <param name="sRect">预设屏幕值</param>
    /// <returns></returns>
    public static bool InRange(Vector3 point, Rect sRect)
    {
        if (point.x > sRect.x && point.x < sRect.x + sRect.width && point.y > sRect.y && point.y < sRect.y + sRect.height)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// 基于高度还是宽度为基础
    /// </summary>
    public enum BaseScaleType { Height,Width};
    /// <summary>
    /// 判断是否触碰区域 同InRange
    /// </summary>
    /// <param name="point"></param>
    /// <param name="rect"></param>
    /// <returns></returns>
    public static bool InRangeRatio(Vector3 point, Rect rect,BaseScaleType btype)
    {
        float x = 0;
        float y = 0;
        float width = 0;
        float height = 0;
        // The origin scales with width and height, but both sizes scale with one chosen dimension,
        // so the region stays square in pixels. For (0,0.6,0.4,0.4) on 1920x1080 with Height, the
        // region starts at (0,648) from the top and is 432 pixels square, which is the lower-left
        // corner.
        x = Screen.width * rect.x;
        y = Screen.height * rect.y;
        if(btype == BaseScaleType.Height)
        {
            width = Screen.height * rect.width;
            height = Screen.height * rect.height;
        }else
        {
            width = Screen.width * rect.width;
            height = Screen.width * rect.height;
        }
        return CScreenLimit.InRange(point,x,y,width,height);
    }

}
