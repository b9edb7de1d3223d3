/*
 * A player-controlled fighter that reads one gamepad each update, runs its own gravity and ground
 * detection, fires bullets, takes hits with a short invulnerable window, and grows through three
 * sizes until one more growth ends the match. OnPreCollision applies steering and gravity, and the
 * engine then resolves overlaps through OnCollision. OnPostCollision handles jumping, shooting,
 * speed clamps, hurt timing and growth. Draw advances the animations and paints this player's HUD
 * corner. The evolution level drives speed, jump height, drawn and bounding size, and the value
 * handed to each Bullet.
 */
using System;
using System.Linq;
using SyneDor.Engine;

namespace GameJam {
  public class Squirrel : CollisionObject {
    //resources
    private Sprite SquirrelWalk;
    private Sprite SquirrelAttack;
    private Sprite SquirrelJump;
    private Sprite CurrentSprite;
    private int SquirrelKind;
    //state
    internal int SquirrelEvolution;
    internal int SquirrelLifePoints = 3;
    /// <summary>
    /// Recomputed every post-collision: 150 at level 0, 225 at level 1, 300 at level 2.
    /// </summary>
    internal int SquirrelEXPLimit;
    internal int SquirrelEXP;
    internal int UberKill;
    /// <summary>
    /// Counts down while hurt; Draw hides the sprite whenever this value mod 4 is 2 or 3, which
    /// makes it flash.
    /// </summary>
    private int hurtTimer = 10;
    //bools
    private const bool FLYING = false;
    private bool isOnGround;
    internal bool IsHurt;
    private bool flip; //facing direction 

    //Constructor
    public Squirrel(Gamepad gamepad, int kind) {
      Gamepad = gamepad;
      SquirrelKind = kind;
      SquirrelEvolution = 0;
      SquirrelWalk = new Sprite("Walk", Resources.SquirrelWalk[SquirrelKind, SquirrelEvolution]);
      SquirrelJump = new Sprite("Jump", Resources.SquirrelJump[SquirrelKind, SquirrelEvolution]);
      SquirrelAttack = new Sprite("Attack", Resources.SquirrelAttack[SquirrelKind, SquirrelEvolution]);
      CurrentSprite = SquirrelWalk;

      // Player One spawns at P1Spawn; any other index gets P2Spawn.
      Position = gamepad.Index == GamepadIndex.One ? MainScene.Stage.P1Spawn : MainScene.Stage.P2Spawn;
      adjustBoundSize();
      calculateBoundingBox();
    }

    protected override void OnStart() {
      SquirrelEvolution = 0;
      SquirrelLifePoints = 3;
    }
    protected override void OnStop() {
    }
    /// <summary>
    /// Gets called when the gameobject is colliding with another object.
    /// </summary>
    /// <param name="type">Describing where the collision occured.</param>
    /// <param name="depth">The depth of the collision (in pixels).</param>
    /// <param name="box">The other CollisionObject (in this case, a BoundingBox).</param>
    public override void OnCollision(CollisionType type, Vector2 depth, BoundingBox box) {
      // Bullets, orbs and the other squirrel never push this one; only stage geometry does.
      if (box.Object is Bullet) return;
      if (box.Object is Squirrel) return;
      if (box.Object is Orb) return;

      if (type == CollisionType.Vertical) {
        // Lands only while moving down, since positive Y is down, and while above the box's
        // middle, so ceilings and walls never ground it.
        if (Velocity.Y > 0f && Position.Y < (box.Y + box.Height * 0.5f) && !isOnGround) {
          CurrentSprite = SquirrelWalk;
          isOnGround = true;
        }
        // Backs out by the overlap plus one pixel, e.g. a depth of 4 moves it 5.
        Position.Y -= depth.Y + Calc.Sign(depth.Y);
        Velocity.Y = 0f;
      } else {
        Position.X -= depth.X + Calc.Sign(depth.X);
        Velocity.X = 0f;
      }
    }

    /// <summary>
    /// Gets called before collision detection.
    /// Carries out GameObject logic and updates fields.
    /// </summary>
    public override void OnPreCollision() {

      //calculate the cube in front of the squirrel, if said cube is empty, the squirrel takes off to jump the gap.
      if (isOnGround) {
        // Maps the position to a 60-pixel grid, e.g. X=130 gives 1.67, which rounds to cell 2 at
        // 120, and Y=100 floors to row 1, so the row below is 2.
        int blockX = Calc.Round(Position.X / 60f - 0.5f);
        int blockY = Calc.Floor(Position.Y / 60f - 0.5f);
        Vector2 blockPos = new Vector2(blockX * 60f, blockY * 60f);

        bool isBlock1Empty = MainScene.Stage.IsTile(Stage.TILE_AIR, blockX, blockY + 1);
        bool isBlock2Empty = Position.X + BoundingSize.X < blockPos.X && MainScene.Stage.IsTile(Stage.TILE_GROUND, blockX - 1, blockY + 1);
        bool isBlock3Empty = Position.X - BoundingSize.X > blockPos.X && MainScene.Stage.IsTile(Stage.TILE_GROUND, blockX + 1, blockY + 1);

        // Takeoff needs no button: the jump sprite starts 10 frames from its end so only its tail
        // plays, and gravity resumes because isOnGround is cleared.
        if (isBlock1Empty && !(isBlock2Empty || isBlock3Empty)) {
          CurrentSprite = SquirrelJump;
          CurrentSprite.CurrentFrame = CurrentSprite.FrameCount - 10;
          isOnGround = false;
        }
      }

      //Walking logic (on ground)
      if (isOnGround) {
        // Ground acceleration is 5 minus 0.8 per level (5, 4.2, 3.4); airborne steering is one
        // unit weaker.
        Velocity += Vector2.UnitX * Gamepad.LeftThumb.X * (5 - (SquirrelEvolution * 0.8f));
        if (Calc.Abs(Gamepad.LeftThumb.X) < 0.05f) {
          // Inside the 0.05 dead zone, horizontal speed halves each update and walking freezes on
          // its middle frame.
          Velocity.X *= 0.5f;
          if (CurrentSprite == SquirrelWalk) CurrentSprite.CurrentFrame = CurrentSprite.FrameCount / 2;
        }
      }
      //Walking logic (Jumping)
      else {
        Velocity += Vector2.UnitX * Gamepad.LeftThumb.X * (4 - (SquirrelEvolution * 0.8f));
        // Gravity is added only while airborne.
        Velocity += Vector2.UnitY * 3.5f;
      }
    }
    /// <summary>
    /// Carries out GameObject logic after collision is resolved.
    /// Carries out GameObject logic and updates fields.
    /// </summary>
    public override void OnPostCollision() {

      //Jumping Logic
      if (isOnGround && Gamepad[GamepadButton.A] == GamepadButtonState.Pressed) {
        CurrentSprite = SquirrelJump;
        CurrentSprite.CurrentFrame = 0;
        // Impulse is 36, 33 or 30 by level; from rest, the vertical clamp later in this call cuts
        // 36 to 35.
        Velocity -= Vector2.UnitY * (36 - SquirrelEvolution * 3);
        Resources.JumpSFX.Play();
        isOnGround = false;
      }

      //Attacking logic
      if (IsHurt == false) {
        // Only one shot per attack animation; Draw ends that animation, which re-enables firing.
        if ((Gamepad[GamepadButton.X] == GamepadButtonState.Pressed) && (CurrentSprite != SquirrelAttack)) {
          CurrentSprite = SquirrelAttack;
          CurrentSprite.CurrentFrame = 0;
          // Current velocity plus 18 toward the facing side plus 2 per level, e.g. at level 1
          // facing right adds 20 and facing left adds -20.
          Vector2 offset = Velocity + Vector2.UnitX * ((flip ? 1 : -1) * (18 + SquirrelEvolution * (2)));
          Program.MainScene.Add(new Bullet(this, SquirrelEvolution + 1, offset));
        }
      }

      //Orientation logic.
      if (Gamepad.LeftThumb.X > 0f && flip == false)
        flip = true;
      if (Gamepad.LeftThumb.X < 0f && flip == true)
        flip = false;

      //Moving limitation logic
      float speedLimit = 19 - (2.77f * SquirrelEvolution);
      if (Calc.Abs(Velocity.X) > speedLimit)
        Velocity.X = speedLimit * Calc.Sign(Velocity.X);

      //Falling limitation logic
      if (Calc.Abs(Velocity.Y) > 35f)
        Velocity.Y = 35 * Calc.Sign(Velocity.Y);

      //hurt timer
      if (IsHurt) {
        hurtTimer--;
        if (hurtTimer <= 0) {
          IsHurt = false;
        }
      }
      //evolution conditions
      SquirrelEXPLimit = 150 + (SquirrelEvolution * 75);
      // Levels 0 and 1 grow on experience; level 2 grows only when UberKill is exactly 2, and that
      // growth ends the match.
      if ((SquirrelEvolution < 2 && SquirrelEXP >= SquirrelEXPLimit) || (SquirrelEvolution == 2 && UberKill == 2)) {
        SquirrelEXP = 0;
        evolve();
      }

      //safety check
      if (Position.Y <= 0) {
        // Keeps the squirrel below the top edge and cancels its vertical speed there.
        Position.Y = 2;
        Velocity.Y = 0;
      }
    }
    //grows a squirrel
    internal void evolve() {
      // Reaching level 3 switches to the victory screen for this gamepad and returns before any
      // level-3 sprites or bounds are loaded.
      SquirrelEvolution++;
      if (SquirrelEvolution >= 3) {
        WinScene.Index = Gamepad.Index;
        Scene.GotoScene(Program.WinScene);
        return;
      }
      SquirrelWalk = new Sprite("Walk", Resources.SquirrelWalk[SquirrelKind, SquirrelEvolution]);
      SquirrelJump = new Sprite("Jump", Resources.SquirrelJump[SquirrelKind, SquirrelEvolution]);
      SquirrelAttack = new Sprite("Attack", Resources.SquirrelAttack[SquirrelKind, SquirrelEvolution]);
      CurrentSprite = SquirrelWalk;
      adjustBoundSize();
      MainScene.ChangeBGM(SquirrelEvolution);
      Scene.CurrentScene.Add(new Poof(Position));
      Velocity -= Vector2.UnitY * 5;
      isOnGround = false;
      SquirrelEXP = 0;
    }
    //resizes a the squirrel when it evolves
    private void adjustBoundSize() {
      switch (SquirrelEvolution) {
        case 0: {
          BoundingSize = new Vector2(38, 46) * 0.95f;
          break;
        }
        case 1: {
          BoundingSize = new Vector2(38, 46) * 1f;
          break;
        }
        case 2: {
          BoundingSize = new Vector2(38, 46) * 1.25f;
          break;
        }
      }
    }

    /// <summary>
    /// Ignored while hurt, so hits during the window do nothing. Returns true only when lives drop
    /// to zero or below; the squirrel then respawns at a random spawn with 3 lives and 30 updates
    /// of invulnerability.
    /// </summary>
    internal bool TakeDamage(Squirrel other, int power) {
      if (!IsHurt) {
        IsHurt = true;
        hurtTimer = 30;
        //squirrel takes damage based on attackers evolution level
        SquirrelLifePoints -= power;

        if (SquirrelLifePoints <= 0) {
          Velocity = Vector2.Zero;
          Position = Calc.Random.Choose(MainScene.Stage.Spawns.ToArray());
          isOnGround = false;
          SquirrelLifePoints = 3;
          hurtTimer = 30;

          return true;
        }
      }
      return false;
    }
    /// <summary>
    /// Draws the logic and current field values of the gameobject onto the screen.
    /// </summary>
    protected override void Draw() {
      // 200, 230 or 260 by level; a negative width mirrors the image to face right.
      Vector2 spritSize = Vector2.One * (200 + SquirrelEvolution * 30);
      if (flip) spritSize.X *= -1;
      //animation speed logic

      if (CurrentSprite == SquirrelJump) {
        // Jump advances 1.5 frames per draw and holds near its last frame.
        if (CurrentSprite.CurrentFrame < CurrentSprite.FrameCount - 1)
          CurrentSprite.CurrentFrame += 1.5f;
      } else if (CurrentSprite == SquirrelAttack) {
        // 3.25, 2.75 or 2.25 frames per draw by level; past the end it falls back to walking.
        CurrentSprite.CurrentFrame += 3.25f - (SquirrelEvolution * 0.5f);
        if (CurrentSprite.CurrentFrame > CurrentSprite.FrameCount) {
          CurrentSprite = SquirrelWalk;
          CurrentSprite.CurrentFrame = 0;
        }
      } else {
        if (CurrentSprite.CurrentFrame++ >= CurrentSprite.SpriteSheet.FrameCount)
          CurrentSprite.CurrentFrame = 0;
      }

      //flashing logic - he wont dissapear when he gets hit.
      if ((IsHurt == true && hurtTimer % 4 < 2) || IsHurt == false)
        Graphics.DrawImage(CurrentSprite, Position - spritSize * 0.5f, spritSize);

      uint exp1 = 0xFF0099FF;
      // Fill fraction of the 180-pixel bar, e.g. 75 of 150 experience draws 90 pixels.
      float bar = SquirrelEXP / (float)SquirrelEXPLimit;
      // At level 2 the bar is full and its colour is re-picked every draw, so it flickers.
      if (SquirrelEvolution == 2) {
        bar = 1;
        exp1 = Calc.Random.Choose(0xFF0099FF, 0xFF9900FF, 0xFF99FF00);
      }

      //HUD
      switch (Gamepad.Index) {
        case GamepadIndex.One: {
          // Player One's hearts run right from x=80 and Player Two's run left from x=1485, 50
          // pixels apart.
          for (int i = 0; i < SquirrelLifePoints; i++)
            Graphics.DrawImage(Resources.Heart, new Vector2(80 + (i * 50), 20));
          Graphics.DrawBox(new Vector2(20, 70) + new Vector2(23, 9), new Vector2(bar * 180, 30), exp1);
          Graphics.DrawImage(Resources.Exp1, new Vector2(20, 70));
          break;
        }
        case GamepadIndex.Two: {
          for (int i = 0; i < SquirrelLifePoints; i++)
            Graphics.DrawImage(Resources.Heart, new Vector2(1485 - (i * 50), 20));
          Graphics.DrawBox(new Vector2(1370, 70) + new Vector2(23, 9), new Vector2(bar * 180, 30), exp1);
          Graphics.DrawImage(Resources.Exp2, new Vector2(1370, 70));
          break;
        }
      }
    }

    public Gamepad Gamepad { get; private set; }

    public override string ToString() {
      return "Squirrel " + Gamepad;
    }
  }
}
