/*
 * Builds the brick shooter's level editor and game. Both call ShooterAssets first, so the shared
 * BrickShooterAssets object holds the block sprites and effect prefabs before any game object uses
 * them. The editor puts five components on one Editor object and gives it a cell prefab and input
 * fields. The game sets up the board's four edge spots, one block prefab for each of 15 block
 * types, and the shooter with its path dots and two ball prefabs. The ball mask includes the
 * layers that the bottom spot and the blocks are put on.
 */
using BrickShooter;
using BrickShooter.Builder;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>The shooter's level editor: a 7 by 25 grid 2.8 by 10 units, its fields, and the Bot switched off.</summary>
    public static void BrickShooterBuilder()
    {
        AddReferanceHandler();
        ShooterAssets();
        var editor = Art.Go("Editor", null, typeof(SaveAndReadFromFile), typeof(BrickShooterOverrideEvents),
            typeof(LevelBuilderInput), typeof(RandomLevelGenerater), typeof(LevelBuilderHandler));
        var canvas = Art.Ui("Canvas");
        // At 0.01, 100 canvas units make one world unit, so the 280 by 1000 cell area is 2.8 by 10
        // units.
        canvas.transform.localScale = Vector3.one * 0.01f;
        var input = editor.GetComponent<LevelBuilderInput>();
        input.canvas = (RectTransform)canvas.transform;
        input.lines = new Image[4];
        for (int i = 0; i < 4; i++)
            input.lines[i] = Art.Ui("Line" + i, canvas.transform, typeof(Image)).GetComponent<Image>();
        var handler = editor.GetComponent<LevelBuilderHandler>();
        handler.CellsParent = (RectTransform)Art.Ui("Cells", canvas.transform).transform;
        handler.CellsParent.sizeDelta = new Vector2(280, 1000);
        // The cell's root Image serves as its main image.
        var cell = StandIn.MakeAsset(new GameObject("Cell", typeof(RectTransform), typeof(Image), typeof(LevelBuilderCell))).GetComponent<LevelBuilderCell>();
        cell.main = cell.GetComponent<Image>();
        cell.front = Art.Part(cell.gameObject, "Front", typeof(Image)).GetComponent<Image>();
        cell.SelectedIndicator = Art.Part(cell.gameObject, "Selected");
        cell.SelectedIndicator.SetActive(false);
        cell.EditorEmpty = Art.Blank();
        handler.prefab = cell.gameObject;
        // Moves, Score, User, Level and WebLevel are each set by reflection on a field named with
        // "InputField" appended.
        foreach (var field in new[] { "Moves", "Score", "User", "Level", "WebLevel" })
            typeof(LevelBuilderHandler).GetField(field + "InputField").SetValue(handler,
                Art.Ui(field, canvas.transform, typeof(InputField)).GetComponent<InputField>());
        handler.RawStart = 20;
        handler.RawCount = 4;
        handler.BotLevelStart = 1;
        // The Bot object exists but starts inactive.
        Art.Go("Bot", null, typeof(Bot)).SetActive(false);
    }

    /// <summary>The shooter game: a 7 by 9 board of 0.8 unit cells, the launcher and its balls, labels and effects.</summary>
    public static void BrickShooterGame()
    {
        AddReferanceHandler();
        ShooterAssets();
        Art.Go("Audio", null, typeof(Audio));
        var canvas = Art.Ui("Canvas");
        var game = Art.Go("Game", null, typeof(GameHandler), typeof(InputHandler), typeof(BrickShooterOverrideEvents)).GetComponent<GameHandler>();
        game.MovesText = Art.Ui("Moves", canvas.transform, typeof(Text)).GetComponent<Text>();
        game.ScoreText = Art.Ui("Score", canvas.transform, typeof(Text)).GetComponent<Text>();

        var board = Art.Go("Board", null, typeof(Board)).GetComponent<Board>();
        board.Canvas = (RectTransform)canvas.transform;
        board.GridParent = Art.Go("Grid").transform;
        // Spots sit at y = 3.6 and -3.6 and at x = -2.8 and 2.8, each with a Wall child.
        board.TopSpot = Spot("TopSpot", canvas, 0, 3.6f);
        board.BottomSpot = Spot("BottomSpot", canvas, 0, -3.6f);
        board.LeftSpot = Spot("LeftSpot", canvas, -2.8f, 0);
        board.RightSpot = Spot("RightSpot", canvas, 2.8f, 0);
        // Layer 11 is one of the layers in the ball mask.
        board.BottomSpot.gameObject.layer = 11;
        board.BlocksPrefabs = new GameObject[15];
        for (int i = 0; i < 15; i++)
        {
            // Types run from 1 to 15, so enum value 0 gets no prefab.
            var type = (Block.BlockType)(i + 1);
            // The range test depends on the enum order from Area9 to Vertical; each chosen script
            // is cast to Block below.
            var script = type == Block.BlockType.BlockProjectile ? typeof(BlockProjectile) : type == Block.BlockType.BlockStop ? typeof(BlockStopper)
                : type == Block.BlockType.BlockGift ? typeof(BlockGift) : type >= Block.BlockType.Area9 && type <= Block.BlockType.Vertical ? typeof(BlockExplode) : typeof(Block);
            var go = Art.Prefab(type.ToString(), typeof(SpriteRenderer), script, typeof(BlockCollider), typeof(PolygonCollider2D));
            // Layer 15 is also in the ball mask.
            go.layer = 15;
            go.GetComponent<SpriteRenderer>().sprite = Art.Blank();
            var block = (Block)go.GetComponent(script);
            block.type = type;
            block.blockCollider = go.GetComponent<BlockCollider>();
            block.blockCollider.Polycol = go.GetComponent<PolygonCollider2D>();
            // A 1.28 unit square, the size of a 256 px sprite at 100 px a unit.
            block.blockCollider.Polycol.points = new[] { new Vector2(-0.64f, 0.64f), new Vector2(0.64f, 0.64f), new Vector2(0.64f, -0.64f), new Vector2(-0.64f, -0.64f) };
            block.IsRotating = type == Block.BlockType.Block2Spin;
            block.RotateSpeed = new Vector3(0, 0, 90);
            block.IsMoving = type == Block.BlockType.MoveBlock;
            block.MoveSpeed = new Vector3(1, 0, 0);
            // Collect blocks get BlockCollect as an extra component on top of the Block script.
            if (type == Block.BlockType.BlockCollect)
                go.AddComponent<BlockCollect>();
            if (block is BlockExplode explode)
            {
                // Blast area in cells: Horizontal 14 by 1, Vertical 1 by 18, Area9 3 by 3, the
                // rest 1 by 1.
                explode.destroyWidth = type == Block.BlockType.Horizontal ? 14 : type == Block.BlockType.Area9 ? 3 : 1;
                explode.destroyHighet = type == Block.BlockType.Vertical ? 18 : type == Block.BlockType.Area9 ? 3 : 1;
            }
            board.BlocksPrefabs[i] = go;
        }

        var shooter = Art.Go("Shooter", null, typeof(SpriteRenderer), typeof(Shooter)).GetComponent<Shooter>();
        shooter.SizeRef = shooter.GetComponent<SpriteRenderer>();
        shooter.SizeRef.sprite = Art.Blank();
        shooter.FirePos = Art.Go("FirePos", shooter.transform).transform;
        shooter.BallPathParent = Art.Go("BallPath").transform;
        shooter.BallPathPrefab = Art.Prefab("PathDot", typeof(SpriteRenderer), typeof(BallPathScript));
        shooter.BallPathPrefab.GetComponent<SpriteRenderer>().sprite = Art.Blank(32);
        // The two ball prefabs differ only in name and in start damage, 1 and 2.
        shooter.ProjectilePrefab = Ball("Ball", 1);
        shooter.ProjectilePrefab2 = Ball("Ball2", 2);
        shooter.ShootDelay = 0.1f;
        shooter.ballsCount = Art.Ui("BallsCount", canvas.transform, typeof(BallsCount), typeof(Text)).GetComponent<BallsCount>();
        // The counter writes to the Text on its own object.
        shooter.ballsCount.txt = shooter.ballsCount.GetComponent<Text>();
        shooter.magnet = Art.Ui("MagnetButton", canvas.transform, typeof(MagnetButton)).GetComponent<MagnetButton>();
        shooter.bottomPanel = Art.Ui("BottomPanel", canvas.transform, typeof(BottomPanel)).GetComponent<BottomPanel>();
    }

    /// <summary>
    /// Places a canvas child at a world position with a Wall child and returns its RectTransform.
    /// </summary>
    static RectTransform Spot(string name, GameObject canvas, float x, float y)
    {
        var spot = Art.Ui(name, canvas.transform);
        spot.transform.position = new Vector3(x, y, 0);
        Art.Ui("Wall", spot.transform);
        return (RectTransform)spot.transform;
    }

    static GameObject Ball(string name, int damage)
    {
        var go = Art.Prefab(name, typeof(SpriteRenderer), typeof(TrailRenderer), typeof(Projectile));
        go.GetComponent<SpriteRenderer>().sprite = Art.Blank(32);
        var ball = go.GetComponent<Projectile>();
        ball.StartSpeed = 15;
        ball.StartDamage = damage;
        ball.balls = new[] { Art.Blank(32) };
        ball.TrailMaterial = new Material();
        // Layers 0, 11 and 15: 1 + 2048 + 32768 = 34817.
        ball.mask = 1 | 1 << 11 | 1 << 15;
        return go;
    }

    static void ShooterAssets()
    {
        var assets = Art.Go("BrickShooterAssets", null, typeof(BrickShooterAssets)).GetComponent<BrickShooterAssets>();
        // Sixteen blank block sprites.
        assets.BlockSprites = new Sprite[16];
        for (int i = 0; i < 16; i++)
            assets.BlockSprites[i] = Art.Blank();
        assets.SmallExplosion = Art.Prefab("SmallExplosion");
        assets.StarExplosion = Art.Prefab("StarExplosion");
        assets.BombExplosion = Art.Prefab("BombExplosion");
        assets.LineExplosion = Art.Prefab("LineExplosion");
        assets.ExtraMove = Art.Prefab("ExtraMove", typeof(ShowTextEffect));
        assets.DoubleDamage = Art.Prefab("DoubleDamage", typeof(ShowTextEffect));
    }
}
