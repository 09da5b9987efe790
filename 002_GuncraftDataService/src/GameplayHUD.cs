using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

/// <summary>
/// Painel para exibir informações da classe do jogador
/// </summary>
internal sealed partial class StatusPanel
{
    /// <summary>
    /// Classe exibida no painel
    /// </summary>
    internal ClassLoadout Loadout;
    /// <summary>
    /// Posição do cabeçalho na tela
    /// </summary>
    internal Vector2 Position;

    private float _frameDelta;

    internal PanelPhase Phase;

    /// <summary>
    /// Indica se os quadros do cabeçalho se alternam
    /// </summary>
    internal bool Animating = true;

    internal StatusPanel(
        ClassLoadout loadout,
        Vector2 position)
    {
        this.Loadout = loadout;
        this.Position = position;
    }

    /// <summary>
    /// Margem para cada quadro.
    /// </summary>
    private static readonly Rectangle _mamplHeader = new Rectangle(0, 0, 250, 100);
    /// <summary>
    /// Margem para cada quadro.
    /// </summary>
    private static readonly Rectangle _mamplUpsAndBars = new Rectangle(0, 100, 250, 105);
    /// <summary>
    /// Margem para cada quadro.
    /// </summary>
    private static readonly Rectangle _mamplProperties = new Rectangle(0, 205, 250, 95);

    /// <summary>
    /// Avança a alternância dos quadros do cabeçalho
    /// </summary>
    internal void Advance(GameTime gt)
    {
        if (this.Animating)
        {
            this._frameDelta += (float)gt.ElapsedGameTime.TotalSeconds;

            if (this._frameDelta > 2)
            {
                this._frameDelta = 0;
                this.Phase++;

                if (this.Phase == PanelPhase.Count)
                {
                    this.Phase = PanelPhase.Portrait;
                }
            }
        }
    }

    /// <summary>
    /// Desenha o painel
    /// </summary>
    internal void DrawPanel(SpriteBatch spriteBatch)
    {
        Rectangle m = new Rectangle(
            (int)Position.X,
            (int)Position.Y,
            _mamplHeader.Width,
            _mamplHeader.Height + _mamplUpsAndBars.Height + _mamplProperties.Height);

        // Todo o painel
        SpriteHelper.FillRect(spriteBatch, m, Color.Black);

        // Agora a margem (linha verde)
        // superior esquerda
        spriteBatch.Draw(
            SpriteHelper.atlasTexture,
            new Rectangle(m.X, m.Y - 3, 4, 3), // Posição e tamanho
            HudSourceRects.BulletStripTall, // Fonte
            Color.Lime); // Cor
        // topo esquerdo
        spriteBatch.Draw(
            SpriteHelper.atlasTexture,
            new Rectangle(m.X - 3, m.Y - 3, 3, 3), // Posição e tamanho
            HudSourceRects.BulletSquareSmall, // Fonte
            Color.Lime); // Cor
        // H esquerda
        spriteBatch.Draw(
            SpriteHelper.atlasTexture,
            new Rectangle(m.X - 3, m.Y, 3, m.Height), // Posição e tamanho
            HudSourceRects.BulletStripSmall, // Fonte
            Color.Lime); // Cor
        // baixo esquerdo
        spriteBatch.Draw(
            SpriteHelper.atlasTexture,
            new Rectangle(m.X - 3, m.Bottom, 3, 3), // Posição e tamanho
            HudSourceRects.BulletSquareSmall, // Fonte
            Color.Lime, // Cor
            0, // Rotação
            new Vector2(), // Origem
            SpriteEffects.FlipVertically, // Efeitos
            0); // Profundidade da camada
        // inferior esquerda
        spriteBatch.Draw(
            SpriteHelper.atlasTexture,
            new Rectangle(m.X, m.Bottom, 4, 3), // Posição e tamanho
            HudSourceRects.BulletStripTall, // Fonte
            Color.Lime, // Cor
            0, // Rotação
            new Vector2(), // Origem
            SpriteEffects.FlipVertically, // Efeitos
            0); // Profundidade da camada
        // superior direita
        spriteBatch.Draw(
            SpriteHelper.atlasTexture,
            new Rectangle(m.Right - 4, m.Y - 3, 4, 3), // Posição e tamanho
            HudSourceRects.BulletStripTall, // Fonte
            Color.Lime); // Cor
        // topo direita
        spriteBatch.Draw(
            SpriteHelper.atlasTexture,
            new Rectangle(m.Right, m.Y - 3, 3, 3), // Posição e tamanho
            HudSourceRects.BulletSquareSmall, // Fonte
            Color.Lime, // Cor
            0, // Rotação
            new Vector2(), // Origem
            SpriteEffects.FlipHorizontally, // Efeitos
            0); // Profundidade da camada
        // H direita
        spriteBatch.Draw(
            SpriteHelper.atlasTexture,
            new Rectangle(m.Right, m.Y, 3, m.Height), // Posição e tamanho
            HudSourceRects.BulletStripSmall, // Fonte
            Color.Lime, // Cor
            0, // Rotação
            new Vector2(), // Origem
            SpriteEffects.FlipHorizontally, // Efeitos
            0); // Profundidade da camada
        // baixo direita
        spriteBatch.Draw(
            SpriteHelper.atlasTexture,
            new Rectangle(m.Right, m.Bottom, 3, 3), // Posição e tamanho
            HudSourceRects.BulletSquareSmall, // Fonte
            Color.Lime, // Cor
            0, // Rotação
            new Vector2(), // Origem
            SpriteEffects.FlipVertically | SpriteEffects.FlipHorizontally, // Efeitos
            0); // Profundidade da camada
        // inferior direita
        spriteBatch.Draw(
            SpriteHelper.atlasTexture,
            new Rectangle(m.Right - 4, m.Bottom, 4, 3), // Posição e tamanho
            HudSourceRects.BulletStripTall, // Fonte
            Color.Lime, // Cor
            0, // Rotação
            new Vector2(), // Origem
            SpriteEffects.FlipVertically, // Efeitos
            0); // Profundidade da camada
        // baixo
        spriteBatch.Draw(
            SpriteHelper.atlasTexture,
            new Rectangle(m.X + 4, m.Y + _mamplHeader.Bottom - 2, m.Width - 8, 4), // Posição e tamanho
            HudSourceRects.IconTinyStrip, // Fonte
            Color.Lime);
        // baixo
        spriteBatch.Draw(
            SpriteHelper.atlasTexture,
            new Rectangle(m.X + 4, m.Y + _mamplUpsAndBars.Bottom - 2, m.Width - 8, 4), // Posição e tamanho
            HudSourceRects.IconTinyStrip, // Fonte
            Color.Lime);

        // Player header
        Texture2D header_skinTexture = null;
        Rectangle? header_skinSourceRect = null;
        switch (this.Phase)
        {
            // No primeiro quadro, mostrar a skin da classe (se houver).
            case PanelPhase.Portrait:
                if (this.Loadout.HasCustomWeapon)
                {
                    WeaponModel2 skinModel = GameState2.SkinPackages.Find(this.Loadout.CustomWeaponId);
                    if (skinModel != null)
                    {
                        header_skinTexture = skinModel.GetPreviewTexture();
                        if (header_skinTexture != null)
                        {
                            header_skinSourceRect = new Rectangle(0, 0, header_skinTexture.Width, header_skinTexture.Height);
                        }
                        break;
                    }
                    header_skinTexture = SpriteHelper.secondaryTexture;
                    header_skinSourceRect = SpriteAtlas.HeaderIcons[0];
                    break;
                }
                header_skinTexture = SpriteHelper.secondaryTexture;
                header_skinSourceRect = SpriteAtlas.HeaderIcons[(int)this.Loadout.Gear];
                break;
            default:
                header_skinTexture = SpriteHelper.secondaryTexture;
                header_skinSourceRect = SpriteAtlas.HeaderIcons[(int)this.Loadout.WeaponType];
                break;
        }
        if (header_skinTexture != null && header_skinSourceRect.HasValue)
        {
            spriteBatch.Draw(
                header_skinTexture,
                new Rectangle(
                    (int)Position.X + (_mamplHeader.Center.X - (header_skinSourceRect.Value.Width / 2)),
                    (int)Position.Y + (_mamplHeader.Center.Y - (header_skinSourceRect.Value.Height / 2)),
                    header_skinSourceRect.Value.Width,
                    header_skinSourceRect.Value.Height),
                header_skinSourceRect,
                Color.White);
        }

        // Stat silver + upValue
        spriteBatch.Draw(
            SpriteHelper.secondaryTexture,
            new Vector2(
                Position.X + 25,
                Position.Y + _mamplUpsAndBars.Y + 5),
            SpriteAtlas.StatIcons[(int)this.Loadout.StatTypes[0]],
            Color.White);
        // Stat silver + upValue
        spriteBatch.Draw(
            SpriteHelper.secondaryTexture,
            new Vector2(
                Position.X + 25,
                Position.Y + _mamplUpsAndBars.Bottom - SpriteAtlas.StatIcons[(int)this.Loadout.StatTypes[1]].Height - 5),
            SpriteAtlas.StatIcons[(int)this.Loadout.StatTypes[1]],
            Color.White);
        // Stat silver + upValue
        spriteBatch.Draw(
            SpriteHelper.secondaryTexture,
            new Vector2(
                Position.X + _mamplUpsAndBars.Right - SpriteAtlas.PrimaryLevelIcons[(int)this.Loadout.PrimaryStatLevel].Width - 25,
                Position.Y + _mamplUpsAndBars.Y + 5),
            SpriteAtlas.PrimaryLevelIcons[(int)this.Loadout.PrimaryStatLevel],
            Color.White);
        // Stat silver + upValue
        spriteBatch.Draw(
            SpriteHelper.secondaryTexture,
            new Vector2(
                Position.X + _mamplUpsAndBars.Right - SpriteAtlas.SecondaryLevelIcons[(int)this.Loadout.SecondaryStatLevel].Width - 25,
                Position.Y + _mamplUpsAndBars.Bottom - SpriteAtlas.SecondaryLevelIcons[(int)this.Loadout.SecondaryStatLevel].Height - 5),
            SpriteAtlas.SecondaryLevelIcons[(int)this.Loadout.SecondaryStatLevel],
            Color.White);
        // O ícone do tipo "divisor"
        spriteBatch.Draw(
            SpriteHelper.secondaryTexture,
            new Vector2(
                Position.X + _mamplUpsAndBars.Center.X - (SpriteAtlas.HeaderIcons[(int)this.Loadout.RoleType].Width / 2),
                Position.Y + _mamplUpsAndBars.Center.Y - (SpriteAtlas.HeaderIcons[(int)this.Loadout.RoleType].Height / 2)),
            SpriteAtlas.HeaderIcons[(int)this.Loadout.RoleType],
            Color.White);
        // 3 ícones
        Rectangle? properties = SpriteAtlas.PerkIcons[(int)this.Loadout.Equipment[0].ItemType];
        Rectangle? properties2 = SpriteAtlas.PerkIcons[(int)this.Loadout.Equipment[1].ItemType];
        Rectangle? properties3 = SpriteAtlas.PerkIcons[(int)this.Loadout.Equipment[2].ItemType];
        spriteBatch.Draw(
            SpriteHelper.secondaryTexture,
            new Vector2(
                Position.X + 7,
                Position.Y + _mamplProperties.Y + 5),
            properties.Value,
            Color.White);
        spriteBatch.Draw(
            SpriteHelper.secondaryTexture,
            new Vector2(
                Position.X + 12 + properties.Value.Width,
                Position.Y + _mamplProperties.Y + 5),
            properties2.Value,
            Color.White);
        spriteBatch.Draw(
            SpriteHelper.secondaryTexture,
            new Vector2(
                Position.X + 17 + properties.Value.Width + properties2.Value.Width,
                Position.Y + _mamplProperties.Y + 5),
            properties3.Value,
            Color.White);
    }
}

/// <summary>
/// Posição, rotação e escala de um modelo
/// </summary>
internal sealed class ModelPose
{
    /// <summary>
    /// Posição
    /// </summary>
    internal Vector3 Position = Vector3.Zero;
    /// <summary>
    /// Rotação
    /// </summary>
    internal Vector3 Rotation = Vector3.Zero;
    /// <summary>
    /// Escala
    /// </summary>
    internal float Scale = 1;
}
