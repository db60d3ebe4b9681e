/*
 * Instantiates prefabs from Resources, treats the given (x, y) as each object's bottom-left
 * corner, and passes the derived point to the object's own Initialize method. The KataiBlock,
 * RengaBlock, JimenBlock, HatenaBlock, TenCoinBlock, KakushiHatenaBlock, Dokan and Bath objects,
 * and the base block of the clear pole set, are also registered in object_map. That map is a list
 * of per-column lists indexed by x minus MAP_MINIMUM_LEFT. SearchObject looks points up in it, and
 * NoticeDestroyed removes RengaBlock objects from it. Objects from the other Create methods are
 * not registered, so SearchObject never returns them.
 */
namespace Tools
{
    using UnityEngine;
    using System.Collections.Generic;
    public class Factory
    {
        /// <summary>
        /// One list per integer column, indexed by x - MAP_MINIMUM_LEFT. With the offset -24, an
        /// object created at x = -24 goes into list 0 and one at x = 3 into list 27. Lists keep
        /// insertion order, which decides which object SearchObject returns first when several
        /// overlap.
        /// </summary>
        private List< List <GameObject> > object_map;
        /// <summary>
        /// World column that maps to list index 0. An x below it gives a negative index, and the
        /// list indexer throws.
        /// </summary>
        private int MAP_MINIMUM_LEFT = -24;
        /// <summary>
        /// Transform of the most recent Dokan created with code jb. It stays null until CreateDokan
        /// sees that code.
        /// </summary>
        private Transform fromChikaDokan_tr;

        /// <summary>
        /// Creates x empty column lists, so registration works only for object x from -24 through
        /// -24 + x - 1. For example, Factory(250) covers -24 to 225, and a registering Create call
        /// outside that range throws from the list indexer.
        /// </summary>
        public Factory(int x)
        {
            this.object_map = new List < List < GameObject >  > ();
            for(int i = 0; i < x; i++)
            {
                this.object_map.Add( new List < GameObject > (){} );
            }
        }


        public GameObject CreateMatan( int x, float y)
        {
            GameObject o = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Matan"));
            Vector2 p = CalcDefaultPosition(o, x, y);
            o.GetComponent<Matan>().Initialize( p.x, p.y );
            return o;
        }

        //matan非プレイアブル
        public GameObject CreateMatan( int x, float y , bool isNonPlayable)
        {
            GameObject o = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Matan"));
            Vector2 p = CalcDefaultPosition(o, x, y);
            o.GetComponent<Matan>().Initialize( p.x, p.y , isNonPlayable );
            return o;
        }

        public GameObject CreateRengaBlock(string code, int x, float y)
        {
            GameObject o = null;
            o = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/RengaBlock"));
            // The sprite is swapped before CalcDefaultPosition, so the centering offset comes from
            // the sprite actually shown. The comparison is case-sensitive, and a null code throws
            // here.
            if(code.Equals("ab"))
            {
                o.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Images/ChikaRengaBlock");
            }
            Vector2 p = CalcDefaultPosition(o, x, y);
            o.GetComponent<RengaBlock>().Initialize( p.x, p.y );
            // Registers under the integer x passed in, not the centered position, so SearchObject
            // and NoticeDestroyed must map back to this same column.
            this.object_map[x - MAP_MINIMUM_LEFT].Add(o);
            return o;
        }

        public GameObject CreateJimenBlock(string code, int x, float y)
        {
            GameObject o = null;
            o = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/JimenBlock"));
            if(code.Equals("cb"))
            {
                o.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Images/ChikaJimenBlock");
            }
            Vector2 p = CalcDefaultPosition(o, x, y);
            o.GetComponent<JimenBlock>().Initialize( p.x, p.y );
            this.object_map[x - MAP_MINIMUM_LEFT].Add(o);
            return o;
        }

        public GameObject CreateKataiBlock( int x, float y)
        {
            GameObject o = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/KataiBlock"));
            Vector2 p = CalcDefaultPosition(o, x, y);
            o.GetComponent<KataiBlock>().Initialize( p.x, p.y );
            this.object_map[x - MAP_MINIMUM_LEFT].Add(o);
            return o;
        }

        public GameObject CreateHatenaBlock( string code , int x, float y)
        {
            GameObject o = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/HatenaBlock"));
            Vector2 p = CalcDefaultPosition(o, x, y);
            // Unlike the plain blocks, the code is forwarded to HatenaBlock.Initialize.
            o.GetComponent<HatenaBlock>().Initialize( code, p.x, p.y );
            this.object_map[x - MAP_MINIMUM_LEFT].Add(o);
            return o;
        }

        public GameObject CreateTenCoinBlock( int x, float y )
        {
            GameObject o = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/TenCoinBlock"));
            Vector2 p = CalcDefaultPosition(o, x, y);
            o.GetComponent<TenCoinBlock>().Initialize( p.x, p.y );
            this.object_map[x - MAP_MINIMUM_LEFT].Add(o);
            return o;
        }

        public GameObject CreateKakushiHatenaBlock( string code ,int x, float y )
        {
            GameObject o = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/KakushiHatenaBlock"));
            Vector2 p = CalcDefaultPosition(o, x, y);
            o.GetComponent<KakushiHatenaBlock>().Initialize(code, p.x, p.y );
            this.object_map[x - MAP_MINIMUM_LEFT].Add(o);
            return o;
        }

        /// <summary>
        /// Codes j, ja, jb and jc load the Dokan prefab and k the ChikaDokan; any other code leaves o
        /// null and GetComponent on it throws.
        /// </summary>
        public GameObject CreateDokan(string code , int x, float y)
        {
            GameObject o = null;
            switch( code )
            {
                case "j" :
                case "ja" :
                case "jb" :
                case "jc" :
                    o = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Dokan"));
                    break;
                case "k" :
                    o = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/ChikaDokan"));
                    break;
                default :
                    break;
            }


            Vector2 p = CalcDefaultPosition(o, x, y);
            // The k prefab is driven by the same Dokan component, which receives the full code
            // string.
            o.GetComponent<Dokan>().Initialize( code, p.x, p.y);
            if( code.Equals("jb"))
            {
                this.fromChikaDokan_tr = o.GetComponent<Transform>();
            }
            this.object_map[x - MAP_MINIMUM_LEFT].Add(o);
            return o;
        }

        public GameObject CreateBath( int x, float y)
        {
            GameObject o = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Bath"));
            Vector2 p = CalcDefaultPosition(o, x, y);
            o.GetComponent<Bath>().Initialize( p.x, p.y );
            this.object_map[x - MAP_MINIMUM_LEFT].Add(o);
            return o;
        }

        /// <summary>
        /// Returns the KataiBlock with a Pole and a Hata parented to it. Only the block is
        /// registered, so SearchObject reports the base block and never the pole or the Hata.
        /// </summary>
        public GameObject CreateClearPoleSet( int x, float y)
        {
            GameObject kataiBlock = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/KataiBlock"));
            GameObject pole = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Pole"));
            GameObject hata = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Hata"));
            Vector2 pos = CalcDefaultPosition(kataiBlock, x, y );
            kataiBlock.GetComponent<KataiBlock>().Initialize( pos.x, pos.y );
            // The pole is parented before its point is calculated. That point is (-0.5, -0.5)
            // shifted by half the pole's sprite size, while the Hata gets the fixed point (-0.5,
            // 8.95) with no size adjustment.
            pole.transform.parent = kataiBlock.transform;
            Vector2 pos2 =  CalcDefaultPosition(pole, -0.5f, -0.5f);
            pole.GetComponent<Pole>().InitializeForSet(pos2.x,  pos2.y);
            hata.transform.parent = kataiBlock.transform;
            hata.GetComponent<Hata>().InitializeForSet( -0.5f, 8.95f);

            this.object_map[x - MAP_MINIMUM_LEFT].Add(kataiBlock);
            return kataiBlock;
        }

        /// <summary>
        /// Parents Shiro_Hata and Ranmaru to the Shiro at the fixed points (0, 1) and (0, -7.5).
        /// None of the three objects is registered in object_map.
        /// </summary>
        public GameObject CreateShiroSet( int x, float y)
        {
            GameObject shiro = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Shiro"));
            GameObject shiro_hata = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Shiro_Hata"));
            GameObject ranmaru = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Ranmaru"));
            Vector2 pos = CalcDefaultPosition(shiro,  x, y);
            shiro.GetComponent<Shiro>().Initialize( pos.x, pos.y );
            shiro_hata.transform.parent = shiro.transform;
            shiro_hata.GetComponent<Shiro_Hata>().InitializeForSet(0, 1);
            ranmaru.transform.parent = shiro.transform;
            ranmaru.GetComponent<Ranmaru>().InitializeForSet(0, -7.5f);
            return shiro;
        }

        public GameObject CreateKuribo(string code, int x, float y)
        {
            GameObject o = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Kuribo"));
            // Code Ab (capital A) swaps in the ChikaKuribo sprite before the size is measured. The
            // code is also forwarded to Kuribo.Initialize.
            if(code.Equals("Ab"))
            {
                o.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Images/ChikaKuribo");
            }
            Vector2 p = CalcDefaultPosition(o, x, y);
            o.GetComponent<Kuribo>().Initialize( code, p.x, p.y );
            return o;
        }

        public GameObject CreateNokonoko( int x, float y)
        {
            GameObject o = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Nokonoko"));
            Vector2 p = CalcDefaultPosition(o, x, y);
            o.GetComponent<Nokonoko>().Initialize(p.x, p.y);
            return o;
        }

        public GameObject CreateYama( int x, float y)
        {
            GameObject o = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Yama"));
            Vector2 p = CalcDefaultPosition(o, x, y);
            o.GetComponent<Yama>().Initialize(p.x, p.y);
            return o;
        }

        public GameObject CreateKumo( string code, int x, float y)
        {
            GameObject o = null;
            // Only r, s and t load a prefab. Any other code leaves o null, and CalcDefaultPosition
            // throws on it.
            switch(code)
            {
                case "r" :
                    o = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Kumo_Left"));
                    break;
                case "s" :
                    o = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Kumo_Center"));
                    break;
                case "t" :
                    o = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Kumo_Right"));
                    break;
                default :
                    break;
            }
            Vector2 p = CalcDefaultPosition(o, x, y);
            // The object is lifted half a unit above the centered point. For example, (4, 10) with
            // a 3×1 sprite gives (5.5, 11.0).
            o.GetComponent<Kumo>().Initialize(p.x, p.y + 0.5f);
            return o;
        }

        public GameObject CreateKusa( string code, int x, float y)
        {
            GameObject o = null;
            // Same pattern as CreateKumo, with codes u, v and w and the same half-unit lift.
            switch(code)
            {
                case "u" :
                    o = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Kusa_Left"));
                    break;
                case "v" :
                    o = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Kusa_Center"));
                    break;
                case "w" :
                    o = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Kusa_Right"));
                    break;
                default :
                    break;
            }
            Vector2 p = CalcDefaultPosition(o, x, y);
            o.GetComponent<Kusa>().Initialize(p.x, p.y + 0.5f);
            return o;
        }

        public GameObject CreateMoyashi(string code, int x, float y)
        {
            GameObject o = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Moyashi"));
            SpriteRenderer sp = o.GetComponent<SpriteRenderer>();
            // Only mb changes the sprite; any other code keeps the prefab's sprite instead of
            // failing.
            switch(code )
            {
                case "mb" :
                    sp.sprite = Resources.Load<Sprite>("Images/Moyashi_90");
                    break;
                default :
                    break;
            }
            Vector2 p = CalcDefaultPosition(o, x, y);
            o.GetComponent<Moyashi>().Initialize( p.x, p.y );
            return o;
        }

        public GameObject CreateNice( int x, float y)
        {
            GameObject o = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Nice"));
            Vector2 p = CalcDefaultPosition(o, x, y);
            o.GetComponent<Nice>().Initialize(p, "ALREADY");
            return o;
        }

        public GameObject CreateMenuTitle( int x, float y)
        {
            GameObject o = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Menu_Title"));
            Vector2 p = CalcDefaultPosition(o, x, y);
            o.GetComponent<MenuTitle>().Initialize( p.x, p.y );
            return o;
        }

        /// <summary>
        /// Returns the point half the sprite's world-space bounds size up and to the right of (x,
        /// y). For example, a 2×1 sprite at (3, 0) gives (4, 0.5). The bounds are read right after
        /// instantiation, so they reflect the prefab's scale and whichever sprite is set at that
        /// moment.
        /// </summary>
        public Vector2 CalcDefaultPosition( GameObject o, float x, float y)
        {
            Vector2 size = o.GetComponent<SpriteRenderer>().bounds.size;
            return  new Vector2( x + size.x/2 ,  y + size.y/2 );
        }

        /// <summary>
        /// Returns the first registered object whose sprite bounds contain the point, or null. It
        /// checks the column to the left of floor(x) before floor(x) itself, so an object wider
        /// than one unit, registered only in its leftmost column, can still be found. floor(x) -
        /// MAP_MINIMUM_LEFT must stay below the column count given to the constructor, or the
        /// indexer throws.
        /// </summary>
        public GameObject SearchObject( float x, float y)
        {
            // x-1のブロックからチェックし(α)、値がなければx+0の位置ブロックからチェックする(β)
            if(x - MAP_MINIMUM_LEFT - 1  >= 0)
            {
                // In the left column the point must lie within the object's vertical span and left
                // of its right edge, both taken from the transform position as the center. For x =
                // 3.2, list 26 (world x 2) is checked first. A Dokan of width 2 registered at 2 is
                // centered at 3 with its right edge at 4, so it matches. A width-1 block there
                // ends at 3, so it does not match.
                foreach(GameObject o in this.object_map[ Mathf.FloorToInt(x) - MAP_MINIMUM_LEFT - 1 ])
                {
                    Transform t = o.GetComponent< Transform >();
                    SpriteRenderer sp = o.GetComponent< SpriteRenderer >();
                    float value_height = sp.bounds.size.y;
                    float value_width = sp.bounds.size.x;
                    Debug.Log("Factory#SearchObject:value=" + o.name + ", value_height=" + value_height.ToString() + ", value_width =" + value_width.ToString() );

                    // y軸のチェック
                    if( t.position.y - value_height/2f <= y && y <  t.position.y - value_height/2f + value_height)
                    {
                        // x軸のチェック
                        if(x < t.position.x - value_width/2f + value_width)
                        {
                            return o;
                        }
                    }
                }
            }
            // In its own column only the vertical span is tested; the point's x is not compared
            // with the object's edges.
            if(x - MAP_MINIMUM_LEFT >= 0)
            {
                foreach(GameObject o in this.object_map[ Mathf.FloorToInt(x) - MAP_MINIMUM_LEFT ])
                {
                    Transform t = o.GetComponent< Transform >();
                    SpriteRenderer sp = o.GetComponent< SpriteRenderer >();
                    float value_height = sp.bounds.size.y;
                    float value_width = sp.bounds.size.x;
                    Debug.Log("Factory#SearchObject:value=" + o.name + ", value_height=" + value_height.ToString() + ", value_width =" + value_width.ToString() );
                    if( t.position.y - value_height/2f <= y && y <  t.position.y - value_height/2f + value_height)
                    {
                        return o;
                    }
                }

            }
            return null;
        }


        // 破壊したブロックオブジェクトをまっぷじょうほうから削除する
        public void NoticeDestroyed( GameObject gameObject)
        {
            // Requires a RengaBlock component. The column comes from its bottom-left x cast to
            // int, which must equal the x given to CreateRengaBlock. If the object isn't in that
            // list, List.Remove returns false and nothing changes.
            Vector2 p = gameObject.GetComponent< RengaBlock >().GetBottomLeft();
            this.object_map[ (int)p.x - MAP_MINIMUM_LEFT ].Remove( gameObject );
        }

        public Transform GetFromChikaDokan()
        {
            return this.fromChikaDokan_tr;
        }
    }
}
