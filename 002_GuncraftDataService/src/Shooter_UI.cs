using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

internal sealed class WeaponPartSet
{
    internal ItemDataSource Source;
    internal String DisplayName;
    private readonly String nameKey;
    internal ItemDefinition2[] Parts;
    internal int PartCount;

    internal WeaponPartSet(ItemDataSource source, String name, ItemDefinition2 m1, ItemDefinition2 m2, ItemDefinition2 m3)
    {
        Source = source;
        nameKey = name;
        LoadDisplayName();
        Parts = new ItemDefinition2[] { m1, m2, m3 };
        PartCount = 3;
    }

    internal int GetTotalBonus()
    {
        int result = 0;
        for (int i = 0; i < PartCount; i++)
        {
            result += Parts[i].Tier;
        }
        return result;
    }
    internal float GetRateMultiplier()
    {
        float result = 1.0f;
        for (int i = 0; i < PartCount; i++)
        {
            result *= Parts[i].Damage;
        }
        return result;
    }
    internal float GetDamageMultiplier()
    {
        float result = 1.0f;
        for (int i = 0; i < PartCount; i++)
        {
            result *= Parts[i].Cooldown;
        }
        return result;
    }
    internal float GetRangeMultiplier()
    {
        float result = 1.0f;
        for (int i = 0; i < PartCount; i++)
        {
            result *= Parts[i].Weight;
        }
        return result;
    }
    internal int GetMaxLevel()
    {
        int result = 0;
        for (int i = 0; i < PartCount; i++)
        {
            if (Parts[i].Ammo > result)
            {
                result = Parts[i].Ammo;
            }
        }
        return result;
    }
    internal void LoadDisplayName()
    {
        this.DisplayName = ResourceStrings2.GetResourceManager().GetString(this.nameKey, ResourceStrings2.GetResourceCulture());
    }
    internal bool HasFlag(ItemDefinition2.Controls type)
    {
        for (int i = 0; i < PartCount; i++)
        {
            if ((Parts[i].Cost & (int)type) != 0)
            {
                return true;
            }
        }
        return false;
    }
    internal String GetPartDescription(int i)
    {
        return Parts[i].Description;
    }
}
internal sealed class SliderControl
{
    internal Rectangle Bounds;
    internal float Value;
    private bool holding;

    internal SliderControl(Rectangle rectangle, float value)
    {
        this.Bounds = rectangle;
        this.Value = value;
        holding = false;
    }

    internal bool UpdateDrag()
    {
        //detect slider clicking
        if (InputBindings.State.WasMouseButtonReleased(MouseButton.XYZ_Left))
        {
            holding = false;
            return false;
        }
        else if ((InputBindings.State.IsMouseButtonDown(MouseButton.XYZ_Left) && Bounds.Contains(InputBindings.GetMousePosition().X, InputBindings.GetMousePosition().Y)
            ) || holding)
        {
            Value = MathHelper.Clamp((float)(InputBindings.GetMousePosition().X - Bounds.Left) / (float)Bounds.Width, 0, 1);
            holding = true;
            return true;
        }
        return false;
    }

    internal void Draw(SpriteBatch sb, float barberOffset)
    {
        //Draw slider bar
        SpriteHelper.DrawNineSlice(sb, SpriteHelper.atlasTexture,
            new Rectangle(Bounds.X, (int)(Bounds.Y - barberOffset), Bounds.Width, Bounds.Height),
            4, 4, Color.Lime, HudSourceRects.SlotSquareLarge);

        //Draw center ticks above and below the bar
        sb.Draw(SpriteHelper.atlasTexture,
            new Rectangle(Bounds.Center.X - 2, (int)(Bounds.Top - 6 - barberOffset),
                4, 6), HudSourceRects.IconSmallStrip, Color.Lime);

        sb.Draw(SpriteHelper.atlasTexture,
            new Rectangle(Bounds.Center.X - 2, (int)(Bounds.Bottom - barberOffset), 4, 6), HudSourceRects.IconSmallStrip, Color.Lime);

        //Draw slider fill
        SpriteHelper.FillRect(sb,
            new Rectangle(Bounds.X + 4, (int)(Bounds.Y + 4 - barberOffset),
                (int)((Bounds.Width - 8) * (Value)), Bounds.Height - 8), Color.Lime);
    }
}
