/*
 * Keeps a 5 × 7 grid of 35 cells at integer offsets x −2..2 and y −3..3, each with a used flag.
 * Init builds the grid and a 128-entry table of cell indices drawn from UnityEngine.Random with
 * the given seed, so one seed always gives the same sequence of picks. GetFreeCell walks that
 * table cyclically and skips used cells, while the other methods set or clear flags and read
 * positions. Init must run before GetFreeCell.
 */
using UnityEngine;
using System.Collections.Generic;

public class WarpPointMap
{
    private class WarpPointMapCell
    {
        public WarpPointMapCell()
        {
            this.Position = Vector2.zero;
            this.IsUsed = false;
        }
        public WarpPointMapCell(Vector2 pos)
        {
            this.Position = pos;
            this.IsUsed = false;
        }
        public Vector2 Position { get; set; }
        public bool IsUsed { get; set; }
    }
    private const int RANDOM_ARRAY_SIZE = 128;
    private List<WarpPointMapCell> map = new List<WarpPointMapCell>();
    private int[] randomArray;
    private int randomCount;
    public WarpPointMap()
    {
    }
    public int Count
    {
        get
        {
            return map.Count;
        }
    }
    public void Init(int seed)
    {
        map.Clear();
        for ( int y = -3 ; y <= 3 ; ++y )
        {
            for ( int x = -2 ; x <= 2 ; ++x )
            {
                // Index equals (y+3)*5 + (x+2), so the centre (0,0) is cell 17.
                map.Add(
                    new WarpPointMapCell( new Vector2( (float)x, (float)y ) ) );
            }
        }

        randomArray = new int[ RANDOM_ARRAY_SIZE ];
        // Seeds Unity's shared random generator, which other callers of UnityEngine.Random also
        // draw from.
        Random.seed = seed;

        for ( int i = 0 ; i < randomArray.Length ; ++i )
        {
            // The integer Range excludes its maximum, so entries run 0 to 34.
            randomArray[i] = Random.Range( 0, map.Count );
        }
        randomCount = 0;
    }

    /**
     * 未使用マップセルを検索
     */
    public int GetFreeCell( bool useNow = false )
    {
        int cell;

        // Keeps drawing until it lands on an unused cell. At least one free cell must appear in
        // the table, or the loop does not end.
        do
        {
            // The cursor persists between calls and wraps at 128, so each call continues where the
            // last stopped; only Init resets it.
            cell = randomArray[ randomCount ];
            randomCount += 1;
            if ( randomCount >= RANDOM_ARRAY_SIZE )
            {
                randomCount = 0;
            }
        } while( map[cell].IsUsed ); // 未使用になるまで回す

        if ( useNow == true )
        {
            // With useNow set, the returned cell is marked used in the same call.
            UseCell( cell );
        }
        return cell;
    }

    /**
     * マップセルを使用に設定
     * @param id マップセルの番号
     */
    public void UseCell( int id )
    {
        // The id must lie within 0..Count−1, or the List indexer throws
        // ArgumentOutOfRangeException.
        map[ id ].IsUsed = true;
    }

    /**
     * マップセルを未使用に設定
     * @param id マップセルの番号
     */
    public void ReleaseCell( int id )
    {
        map[ id ].IsUsed = false;
    }

    /**
     * すべてのマップセルを未使用に設定
     */
    public void ReleaseAllCells()
    {
        // Clears only the flags; the random table and its cursor keep their place.
        foreach ( var mapCell in map )
        {
            mapCell.IsUsed = false;
        }
    }

    /**
     * マップセルの座標を取得
     * @param mapId マップセルの番号
     */
    public Vector2 GetPosition( int mapId )
    {
        return map[ mapId ].Position;
    }
}
