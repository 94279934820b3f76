/*
 * Drives a two-wheeled cart: each frame the camera and background follow the body, and presses on
 * the left or right half of the screen, or the horizontal axis, spin both wheels. Start freezes
 * the wheels as static and records the body's starting x and the camera zoom. Update turns a press
 * into pdown, and FixedUpdate turns pdown into a move value, frees the wheels on the first input
 * and zooms out as the body moves right. The restart button reloads the scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameController : MonoBehaviour
{   
    // Внутренние переменные
    private int kuda_edem = 1;
    private int play=0;
    private float start_x;

    private float ort_size; 

    private int apple;

    private int pdown;
    private float scr_pol = 5f;

    // Основные объекты
    public GameObject koleso_l;
    public GameObject koleso_r;
    public GameObject main_camera;
    public GameObject bg;
    public GameObject telo;

    // Интрефейс
    public Button restart;
    public Text log;
    

    // Основные компоненты
    private Rigidbody2D rb_kl;
    private Rigidbody2D rb_kr;
    private Rigidbody2D rb_astro;

    private Camera cam;

    // Начало работы
    void Start()
    {
        restart.onClick.AddListener(NewGame);

        // Half the screen width in pixels; presses to its right count as moving right.
        scr_pol = Screen.width / 2;
        
        rb_kl = koleso_l.GetComponent<Rigidbody2D>();
        rb_kr = koleso_r.GetComponent<Rigidbody2D>();

        cam = main_camera.GetComponent<Camera>();

        ort_size = cam.orthographicSize;

        // The wheels stay static until the first input in FixedUpdate, so the cart cannot move
        // before play starts.
        rb_kl.bodyType = RigidbodyType2D.Static;
        rb_kr.bodyType = RigidbodyType2D.Static;

        start_x=telo.transform.position.x;      
    }

    void NewGame()
    {
        SceneManager.LoadScene("uny");
    }

    void Update()
    {
       bg.transform.position = new Vector3(telo.transform.position.x,telo.transform.position.y,1f);
       main_camera.transform.position = new Vector3(telo.transform.position.x,telo.transform.position.y,-1f);

       log.text="Ширина экрана: "+ scr_pol;
       
        // Касание начало
       if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began || Input.GetMouseButtonDown(0)) 
       {
           // On a 1080-pixel-wide screen scr_pol is 540, so a press at x=700 sets pdown to 2.
           if (Input.mousePosition.x > scr_pol)
           {
               pdown = 2;
           }
           else 
           {
               pdown = 1;
           }
            log.text="Ширина экрана: "+ scr_pol + "Маус: "+ Input.mousePosition.x;
       }
       // Касание движется
        
        if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetMouseButton(0))
           {
            log.text="Ширина экрана: "+ scr_pol + "Маус: "+ Input.mousePosition.x;
           }

         if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended || Input.GetMouseButtonUp(0)) 
         {
             // Releasing clears pdown, so FixedUpdate falls back to the keyboard axis.
             pdown = 0;
         }  
    }

    public void load_lev1()
    {
        rb_kl.bodyType = RigidbodyType2D.Static;
        rb_kr.bodyType = RigidbodyType2D.Static;
        play=0;

        SceneManager.LoadScene("lev1");
    }

    // Физика уровня
    void FixedUpdate()
    {
        float moveHorizontal = Input.GetAxis("Horizontal");

        float alpha = telo.transform.position.x - start_x;
        // If the body is 3 units right of its start, the size becomes ort_size+3; from 7 units on,
        // the last size set stays.
        if ((alpha>0f) && (alpha < 7f)) 
        {
        cam.orthographicSize=ort_size+alpha;
        }                                

         // A screen press overrides the axis value.
         if (pdown == 1) {
                moveHorizontal = -1f;
        } 
          if (pdown == 2) {
                moveHorizontal = 1f;
        } 

    

        if ((moveHorizontal!=0) && (play==0))
        {
            play=1;
            rb_kl.bodyType=RigidbodyType2D.Dynamic;
            rb_kr.bodyType=RigidbodyType2D.Dynamic;
        }

        if (play==1)
        {
          // Телега остановка
          if ((rb_kr.angularVelocity < 0f)&(moveHorizontal<0f))
          {
              rb_kl.angularVelocity = 0;
              rb_kr.angularVelocity = 0;
              kuda_edem = 0;
          }
          if ((rb_kr.angularVelocity > 0f)&(moveHorizontal>0f))
          {
              rb_kl.angularVelocity = 0;
              rb_kr.angularVelocity = 0;
              kuda_edem = 1;
          }            
                
          // Each physics step adds -50 degrees per second times the input, so holding right from
          // rest gives -50, then -100, and so on.
          rb_kr.angularVelocity = rb_kr.angularVelocity-moveHorizontal*50; 
          rb_kl.angularVelocity = rb_kl.angularVelocity-moveHorizontal*50;
        }        

    }
}
