using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

/// <summary>
/// Gerencia a entrada atual (Xbox/PC)
/// </summary>
internal sealed class InputSnapshot
{
    /// <summary>
    /// Tecla na atual e anterior
    /// </summary>
    internal readonly KeyboardState[]
        KeyboardStates,
        PreviousKeyboardStates;
    /// <summary>
    /// Pad na atual e anterior
    /// </summary>
    internal readonly GamePadState[]
        GamePadStates,
        PreviousGamePadStates;

    /// <summary>
    /// Controles já conectados de cada jogador
    /// </summary>
    internal readonly bool[] Connected;

    /// <summary>
    /// Começa uma entrada.
    /// </summary>
    internal InputSnapshot()
    {
        this.KeyboardStates = new KeyboardState[4];
        this.GamePadStates = new GamePadState[4];
        this.PreviousKeyboardStates = new KeyboardState[4];
        this.PreviousGamePadStates = new GamePadState[4];
        this.Connected = new bool[4];
    }

    /// <summary>
    /// Atualiza o estado da entrada atual dos quatro jogadores
    /// </summary>
    internal void Poll()
    {
        for (int i = 0; i < 4; i++)
        {
            this.PreviousKeyboardStates[i] = this.KeyboardStates[i];
            this.PreviousGamePadStates[i] = this.GamePadStates[i];
            this.KeyboardStates[i] = Keyboard.GetState((PlayerIndex)i);
            this.GamePadStates[i] = GamePad.GetState((PlayerIndex)i);
            if (this.GamePadStates[i].IsConnected)
            {
                this.Connected[i] = true;
            }
        }
    }

    /// <summary>
    /// Retorna true se a tecla estiver definida e foi pressionada.
    /// Se o player for nulo, ele retorna se qualquer jogador tenha pressionado a tecla.
    /// </summary>
    internal bool WasKeyPressed(Keys key, PlayerIndex? playerIndex, out PlayerIndex p)
    {
        if (playerIndex != null)
        {
            p = (PlayerIndex)playerIndex;
            int numplayerIndex = (int)p;
            return this.KeyboardStates[numplayerIndex].IsKeyDown(key)
                && this.PreviousKeyboardStates[numplayerIndex].IsKeyUp(key);
        }
        else
        {
            return this.WasKeyPressed(key, PlayerIndex.One, out p)
            || this.WasKeyPressed(key, PlayerIndex.Two, out p)
            || this.WasKeyPressed(key, PlayerIndex.Three, out p)
            || this.WasKeyPressed(key, PlayerIndex.Four, out p);
        }
    }

    /// <summary>
    /// Retorna true se o botão estiver definido e foi pressionado.
    /// Se o player for nulo, ele retorna se qualquer jogador tenha pressionado o botão.
    /// </summary>
    internal bool WasButtonPressed(Buttons button, PlayerIndex? playerIndex, out PlayerIndex p)
    {
        if (playerIndex != null)
        {
            p = (PlayerIndex)playerIndex;
            int numplayerIndex = (int)p;
            return this.GamePadStates[numplayerIndex].IsButtonDown(button)
                && this.PreviousGamePadStates[numplayerIndex].IsButtonUp(button);
        }
        else
        {
            return this.WasButtonPressed(button, PlayerIndex.One, out p)
            || this.WasButtonPressed(button, PlayerIndex.Two, out p)
            || this.WasButtonPressed(button, PlayerIndex.Three, out p)
            || this.WasButtonPressed(button, PlayerIndex.Four, out p);
        }
    }

    /// <summary>
    /// Retorna true se o enter/A foi pressionado por um player especificado.
    /// Se o player for nulo, ele retorna se qualquer jogador tenha pressionado o enter/A.
    /// </summary>
    internal bool WasConfirmPressed(
        PlayerIndex? playerIndex,
        out PlayerIndex p)
    {
        return
            this.WasKeyPressed(Keys.Enter, playerIndex, out p)
            || this.WasButtonPressed(Buttons.A, playerIndex, out p);
    }

    /// <summary>
    /// Retorna true se o B foi pressionado por um player especificado.
    /// Se o player for nulo, ele retorna se qualquer jogador tenha pressionado o B.
    /// </summary>
    internal bool WasCancelButtonPressed(
        PlayerIndex? playerIndex,
        out PlayerIndex p)
    {
        return this.WasButtonPressed(Buttons.B, playerIndex, out p);
    }

    /// <summary>
    /// Retorna true se o Esc/B foi pressionado por um player especificado.
    /// Se o player for nulo, ele retorna se qualquer jogador tenha pressionado o Esc/B.
    /// </summary>
    internal bool WasEscapePressed(
        PlayerIndex? playerIndex,
        out PlayerIndex p)
    {
        return this.WasKeyPressed(Keys.Escape, playerIndex, out p)
        || this.WasButtonPressed(Buttons.B, playerIndex, out p);
    }

    /// <summary>
    /// Retorna true se o cima/DpadCima/analógico para cima foi pressionado por um player especificado.
    /// Se o player for nulo, ele retorna se qualquer jogador tenha pressionado.
    /// </summary>
    internal bool WasUpPressed(PlayerIndex? playerIndex)
    {
        PlayerIndex p;
        return
            this.WasKeyPressed(Keys.Up, playerIndex, out p)
            || this.WasButtonPressed(Buttons.DPadUp, playerIndex, out p)
            || this.WasButtonPressed(Buttons.LeftThumbstickUp, playerIndex, out p);
    }

    /// <summary>
    /// Retorna true se o baixo/DpadBaixo/analógico para baixo foi pressionado por um player especificado.
    /// Se o player for nulo, ele retorna se qualquer jogador tenha pressionado.
    /// </summary>
    internal bool WasDownPressed(PlayerIndex? playerIndex)
    {
        PlayerIndex p;
        return
            this.WasKeyPressed(Keys.Down, playerIndex, out p)
            || this.WasButtonPressed(Buttons.DPadDown, playerIndex, out p)
            || this.WasButtonPressed(Buttons.LeftThumbstickDown, playerIndex, out p);
    }

    /// <summary>
    /// Retorna true se o esquerda/DpadEsquerda/analógico para esquerda foi pressionado por um player especificado.
    /// Se o player for nulo, ele retorna se qualquer jogador tenha pressionado.
    /// </summary>
    internal bool WasLeftPressed(PlayerIndex? playerIndex)
    {
        PlayerIndex p;
        return
            this.WasKeyPressed(Keys.Left, playerIndex, out p)
            || this.WasButtonPressed(Buttons.DPadLeft, playerIndex, out p)
            || this.WasButtonPressed(Buttons.LeftThumbstickLeft, playerIndex, out p);
    }

    /// <summary>
    /// Retorna true se o direita/DpadDireita/analógico para direita foi pressionado por um player especificado.
    /// Se o player for nulo, ele retorna se qualquer jogador tenha pressionado.
    /// </summary>
    internal bool WasRightPressed(PlayerIndex? playerIndex)
    {
        PlayerIndex p;
        return
            this.WasKeyPressed(Keys.Right, playerIndex, out p)
            || this.WasButtonPressed(Buttons.DPadRight, playerIndex, out p)
            || this.WasButtonPressed(Buttons.LeftThumbstickRight, playerIndex, out p);
    }

    /// <summary>
    /// Retorna true se o Tab foi pressionado por um player especificado.
    /// Se o player for nulo, ele retorna se qualquer jogador tenha pressionado o Tab.
    /// </summary>
    internal bool WasTabPressed(PlayerIndex? playerIndex)
    {
        PlayerIndex p;
        return this.WasKeyPressed(Keys.Tab, playerIndex, out p);
    }

    /// <summary>
    /// Retorna true se o Esc/Start foi pressionado por um player especificado.
    /// Se o player for nulo, ele retorna se qualquer jogador tenha pressionado o Esc/Start.
    /// </summary>
    internal bool WasStartOrEscapePressed(PlayerIndex? playerIndex)
    {
        PlayerIndex p;
        return
            this.WasKeyPressed(Keys.Escape, playerIndex, out p)
            || this.WasButtonPressed(Buttons.Start, playerIndex, out p);
    }
}
