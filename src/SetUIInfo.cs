/*
 * Sets one named property on a UI component, Transform or GameObject from an untyped value,
 * choosing the handler by a type-name string. setValue picks a helper from sTargetName. Each
 * helper confirms with an is test that moTarget has that type, switches on sProName, converts
 * objValue and assigns it. Strings, bools and floats go through Convert, while Vector3, Quaternion
 * and Color are unboxed directly. Helpers return true when a property was set and false for a
 * wrong type or an unknown property name.
 */
using System;
using UnityEngine;

internal class SetUIInfo
{
    /// <summary>
    /// Names match exactly and case-sensitively; an unknown sTargetName does nothing, and the
    /// helpers' true or false result is not passed back to the caller.
    /// </summary>
    public static void setValue(object moTarget, string sTargetName, string sProName, object objValue)
    {
        switch (sTargetName)
        {
            case "UIWidget":
                setUIWidget(moTarget, sProName, objValue);
                break;

            case "UISprite":
                setUISprite(moTarget, sProName, objValue);
                break;

            case "UILabel":
                setUILabel(moTarget, sProName, objValue);
                break;

            case "UIButton":
                setUIButton(moTarget, sProName, objValue);
                break;

            case "UIProgressBar":
                setUIProgressBar(moTarget, sProName, objValue);
                break;

            case "UISlider":
                setUISlider(moTarget, sProName, objValue);
                break;

            case "UIToggle":
                setUIToggle(moTarget, sProName, objValue);
                break;

            case "UIInput":
                setUIInput(moTarget, sProName, objValue);
                break;

            case "Transform":
                setTransform(moTarget, sProName, objValue);
                break;

            case "GameObject":
                setGameObject(moTarget, sProName, objValue);
                break;

            case "CModelView":
                setCModelView(moTarget, sProName, objValue);
                break;

            case "CMonDragDropItem":
                setCMonDragDropItem(moTarget, sProName, objValue);
                break;
        }
    }

    /// <summary>
    /// Convert.ToString turns a null objValue into an empty string rather than null.
    /// </summary>
    private static bool setCModelView(object moTarget, string sProName, object objValue)
    {
        if (!(moTarget is CModelView))
        {
            return false;
        }
        CModelView view = (CModelView) moTarget;
        if (view == null)
        {
            return false;
        }
        switch (sProName)
        {
            case "modelName":
                view.modelName = Convert.ToString(objValue);
                break;

            default:
                return false;
        }
        return true;
    }

    private static bool setCMonDragDropItem(object moTarget, string sProName, object objValue)
    {
        if (!(moTarget is CMonDragDropItem))
        {
            return false;
        }
        CMonDragDropItem item = (CMonDragDropItem) moTarget;
        if (item == null)
        {
            return false;
        }
        switch (sProName)
        {
            case "canDrag":
                // Convert.ToBoolean accepts "true" or "false" in any case, or a number where
                // nonzero means true; null gives false and other strings throw FormatException.
                item.canDrag = Convert.ToBoolean(objValue);
                break;

            default:
                return false;
        }
        return true;
    }

    private static bool setGameObject(object moTarget, string sProName, object objValue)
    {
        if (!(moTarget is GameObject))
        {
            return false;
        }
        GameObject target = (GameObject) moTarget;
        if (target == null)
        {
            return false;
        }
        switch (sProName)
        {
            case "SetActive":
                // GameObject has no writable active property, so "SetActive" is mapped to the
                // method call instead of an assignment.
                target.SetActive(Convert.ToBoolean(objValue));
                break;

            default:
                return false;
        }
        return true;
    }

    private static bool setTransform(object moTarget, string sProName, object objValue)
    {
        if (!(moTarget is Transform))
        {
            return false;
        }
        Transform transform = (Transform) moTarget;
        if (transform == null)
        {
            return false;
        }
        switch (sProName)
        {
            case "localPosition":
                // An unboxing cast needs objValue to be a boxed Vector3 exactly; any other type
                // throws InvalidCastException, and null throws NullReferenceException.
                transform.localPosition = (Vector3) objValue;
                break;

            case "localScale":
                transform.localScale = (Vector3) objValue;
                break;

            case "localRotation":
                // Expects a Quaternion, not Euler angles in a Vector3, which would fail the cast.
                transform.localRotation = (Quaternion) objValue;
                break;

            default:
                return false;
        }
        return true;
    }

    private static bool setUIButton(object moTarget, string sProName, object objValue)
    {
        if (!(moTarget is UIButton))
        {
            return false;
        }
        UIButton button = (UIButton) moTarget;
        if (button == null)
        {
            return false;
        }
        switch (sProName)
        {
            case "defaultColor":
                // Like the Transform cases, this needs a boxed Color and does not convert strings
                // or other values.
                button.defaultColor = (Color) objValue;
                break;

            case "isEnabled":
                button.isEnabled = Convert.ToBoolean(objValue);
                break;

            case "param":
                button.param = Convert.ToString(objValue);
                break;

            default:
                return false;
        }
        return true;
    }

    private static bool setUIInput(object moTarget, string sProName, object objValue)
    {
        if (!(moTarget is UIInput))
        {
            return false;
        }
        UIInput input = (UIInput) moTarget;
        if (input == null)
        {
            return false;
        }
        switch (sProName)
        {
            case "enabled":
                // This toggles the component's enabled state, not whether its GameObject is
                // active.
                input.enabled = Convert.ToBoolean(objValue);
                break;

            case "value":
                input.value = Convert.ToString(objValue);
                break;

            default:
                return false;
        }
        return true;
    }

    private static bool setUILabel(object moTarget, string sProName, object objValue)
    {
        if (!(moTarget is UILabel))
        {
            return false;
        }
        UILabel label = (UILabel) moTarget;
        if (label == null)
        {
            return false;
        }
        switch (sProName)
        {
            case "text":
                label.text = Convert.ToString(objValue);
                break;

            default:
                return false;
        }
        return true;
    }

    private static bool setUIProgressBar(object moTarget, string sProName, object objValue)
    {
        if (!(moTarget is UIProgressBar))
        {
            return false;
        }
        UIProgressBar bar = (UIProgressBar) moTarget;
        if (bar == null)
        {
            return false;
        }
        switch (sProName)
        {
            case "value":
                // Convert.ToSingle turns an int 1 into 1f and parses "0.5" using the current
                // culture; null becomes 0.
                bar.value = Convert.ToSingle(objValue);
                break;

            default:
                return false;
        }
        return true;
    }

    private static bool setUISlider(object moTarget, string sProName, object objValue)
    {
        if (!(moTarget is UISlider))
        {
            return false;
        }
        UISlider slider = (UISlider) moTarget;
        if (slider == null)
        {
            return false;
        }
        switch (sProName)
        {
            case "value":
                // Uses the same conversion as the progress bar, so the value rules are identical.
                slider.value = Convert.ToSingle(objValue);
                break;

            default:
                return false;
        }
        return true;
    }

    private static bool setUISprite(object moTarget, string sProName, object objValue)
    {
        if (!(moTarget is UISprite))
        {
            return false;
        }
        UISprite sprite = (UISprite) moTarget;
        if (sprite == null)
        {
            return false;
        }
        switch (sProName)
        {
            case "spriteName":
                // A null value sets an empty sprite name through Convert.ToString.
                sprite.spriteName = Convert.ToString(objValue);
                break;

            default:
                return false;
        }
        return true;
    }

    private static bool setUIToggle(object moTarget, string sProName, object objValue)
    {
        if (!(moTarget is UIToggle))
        {
            return false;
        }
        UIToggle toggle = (UIToggle) moTarget;
        if (toggle == null)
        {
            return false;
        }
        switch (sProName)
        {
            case "value":
                // Uses the same boolean conversion as canDrag, so strings other than "true" or
                // "false" throw.
                toggle.value = Convert.ToBoolean(objValue);
                break;

            default:
                return false;
        }
        return true;
    }

    private static bool setUIWidget(object moTarget, string sProName, object objValue)
    {
        // The is test also accepts subclasses, so any object that is a UIWidget can have its alpha
        // or color set through this route.
        if (!(moTarget is UIWidget))
        {
            return false;
        }
        UIWidget widget = (UIWidget) moTarget;
        if (widget == null)
        {
            return false;
        }
        switch (sProName)
        {
            case "alpha":
                widget.alpha = Convert.ToSingle(objValue);
                break;

            case "color":
                // Needs a boxed Color; alpha is converted through Convert.ToSingle instead.
                widget.color = (Color) objValue;
                break;

            default:
                return false;
        }
        return true;
    }
}
