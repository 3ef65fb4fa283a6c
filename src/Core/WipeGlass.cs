/*
 * Implements a scratch-off layer over a UI RawImage. While it is visible and the left mouse button
 * is held, texels within brushSize of the pointer get alpha 0 and are counted. When the cleared
 * share passes needErasePixelRate, the layer is hidden and its pixels are restored from the
 * snapshot taken in Start. On the next button release OnFinishCB is called and the eraser is
 * hidden. SetVisible(true) must be called before input is handled, and the texture must be
 * readable for GetPixels and SetPixels.
 */
using UnityEngine;
using UnityEngine.UI;
using Framework;
using LuaInterface;

namespace Core
{
	public class WipeGlass : MonoBehaviour {
    	
    	public GameObject mainTexture;
    	
    	//擦除的最小比例
    	public float needErasePixelRate;
    	//擦抹范围，半径 
    	public int brushSize;
        
        /// <summary>
        /// Its parent RectTransform is the space that pointer positions are mapped into, both for
        /// moving the eraser and for erasing.
        /// </summary>
        public Transform eraser;

        public LuaFunction OnFinishCB = null;

    	private RawImage uiTex;
    	private Texture2D tex ;
    	//像素宽高  
    	private int mWidth ;
        private int mHeight;
	    
    	/// <summary>
    	/// UI size per texel, set in Start; dividing a local UI position by these gives a texel
    	/// offset from the texture centre.
    	/// </summary>
    	private float scaleW;
    	private float scaleH;

    	private Camera camera;
    	private Vector3 transformPos;
    	private Vector3 localPos;
        
    	/// <summary>
    	/// pixelCount is width times height; curPixelCount counts texels cleared since the last
    	/// RefreshTexture.
    	/// </summary>
    	private int pixelCount;  
    	private int curPixelCount;
    	private float erasePixelRate;
    	/// <summary>
    	/// Copy of the texture's pixels taken in Start, written back by RefreshTexture.
    	/// </summary>
    	private Color[] pixelColorMip;

        /// <summary>
        /// Also gates Update, which does nothing while isVisible is false.
        /// </summary>
        public void SetVisible(bool visible)
        {
            mainTexture.SetActive(visible);
            eraser.gameObject.SetActive(visible);
            isVisible = visible;
        }

        private bool isFinish;
        private bool isVisible;
        private AudioSource audio;

    	// Use this for initialization
    	void Start () {
            isFinish = false;
            isVisible = false;
            SetVisible(false);
    		if (mainTexture != null)
    		{
                uiTex = mainTexture.GetComponent<RawImage>();
    		}
    		
    		tex = (Texture2D)uiTex.mainTexture;
    		mWidth = tex.width;
            mHeight = tex.height;


            Vector2 scale = mainTexture.GetComponent<RectTransform>().rect.size;

            scaleW = scale.x / tex.width;
    		scaleH = scale.y / tex.height;
            // These assignments replace whatever values the Inspector gave brushSize and
            // needErasePixelRate.
            brushSize = 68;
    		camera = GetComponent<Camera>();

            audio = mainTexture.GetComponent<AudioSource>();
                        
            needErasePixelRate = 0.22f;
            // For a 256 by 256 texture pixelCount is 65536, so at a rate of 0.22 erasing stops
            // once more than 14417 texels are cleared (0.22 × 65536 ≈ 14417.9).
            pixelCount = mWidth * mHeight;//像素点总和统计  
            erasePixelRate = (float)curPixelCount / pixelCount;//计算当前擦除比例
    		GetAlphaArray();//初始化像素点记录列表  
            // Writes the snapshot straight back, which also resets curPixelCount.
            RefreshTexture();
    	}

    	void Awake()
    	{
    		
    	}

    	private void GetAlphaArray()
    	{
    		pixelColorMip = tex.GetPixels();
    	}

    	private void RefreshTexture()
    	{
    		//清空记录信息
    		curPixelCount = 0;
    		tex.SetPixels(pixelColorMip);
    		tex.Apply();
    	}
        
        private void MoveEraser()
        {
            if (eraser != null)
            {
                Vector2 localPos;
                RectTransformUtility.ScreenPointToLocalPointInRectangle(eraser.parent as RectTransform, Input.mousePosition, UILayerManager.instance.camera, out localPos);

                eraser.localPosition = localPos;
            }

        }

    	private void Update()
    	{
            if (isVisible)
            {
                if (Input.GetMouseButton(0))
                {
                    audio.enabled = true;
                    if (!isFinish)
                    {
                        // The rate is tested before this frame's erase, so a stroke that crosses
                        // it is only noticed on a later frame while the button is still held.
                        erasePixelRate = (float)curPixelCount / pixelCount;//计算当前擦除比例
                        if (erasePixelRate <= needErasePixelRate)
                        {
                            CheckPoint(Input.mousePosition);
                            MoveEraser();
                        }
                        else
                        {
                            isFinish = true;
                            mainTexture.SetActive(false);
                            // Restoring the pixels and zeroing the count make the layer ready to
                            // be wiped again the next time it is shown.
                            RefreshTexture();
                        }
                    }
                    else
                    {
                        MoveEraser();
                    }
                }
                else
                {
                    audio.enabled = false;
                }



                // Completion is reported only on a release after isFinish was set; the flags are
                // reset so Update does nothing until SetVisible(true) is called.
                if (Input.GetMouseButtonUp(0))
                {
                    if (isFinish)
                    {
                        isFinish = false;
                        isVisible = false;

                        if (OnFinishCB != null)
                        {
                            OnFinishCB.Call();
                        }
                        eraser.gameObject.SetActive(false);
                    }
                }
            }
            
    	}

    	private bool CheckPoint(Vector3 pScreenPos)
    	{
            Vector2 localPos;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(eraser.parent as RectTransform, Input.mousePosition, UILayerManager.instance.camera, out localPos);

            // Worked through: with a 512-wide rect over a 256-wide texture scaleW is 2, so local x
            // = 100 becomes texel offset 50, which is column 178 after adding mWidth / 2 = 128.
            this.localPos.x = localPos.x / scaleW;
            this.localPos.y = localPos.y / scaleH;

            

            // Texture pixels, so the point is checked against the texture's size.
            if (this.localPos.x > -mWidth / 2 && this.localPos.x < mWidth / 2 &&
                this.localPos.y > -mHeight / 2 && this.localPos.y < mHeight / 2)
            {
                // The loops walk the square of side 2 × brushSize around the point, and the
                // distance test below trims it to a circle.
                for (int i = (int)this.localPos.x - brushSize; i < (int)this.localPos.x + brushSize; i++)
                {
                    for (int j = (int)this.localPos.y - brushSize; j < (int)this.localPos.y + brushSize; j++)
                    {
                        // Points of the brush off the texture are skipped, so nothing wraps to its other edge.
                        if (Mathf.Pow((i - this.localPos.x), 2) + Mathf.Pow((j - this.localPos.y), 2) > Mathf.Pow(brushSize, 2) ||
                            i + mWidth / 2 < 0 || i + mWidth / 2 >= mWidth || j + mHeight / 2 < 0 || j + mHeight / 2 >= mHeight)
                        {
                            continue;
                        }
                        
                        Color col = tex.GetPixel(i + mWidth / 2, j + mHeight / 2);
                        // Only texels that are not yet clear are counted, so each one is counted
                        // once even when strokes overlap.
                        if (col.a != 0)
                        {
                            curPixelCount++;
                            col.a = 0;
                            tex.SetPixel(i + mWidth / 2, j + mHeight / 2, col);
                        }
                    }
                }
                // Apply runs once per call, after all the SetPixel writes, to upload the changes.
                tex.Apply();

                return true;
            }

            return false;
    	}

	}

}
