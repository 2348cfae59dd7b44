using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Memoria card game: a tapped card turns face up, a pair with the same picture stays up and
/// scores, two different cards turn back after a moment. When every card is up the next level
/// deals them again face down; the time of each level runs down to GameOver, and clearing the last
/// level sets GameWin. A card is face up while the Image of its "Anverso" child is shown.
/// </summary>
public class AppController : MonoBehaviour
{
    public GameObject[] Fichas;
    public Text Puntaje;
    public Text Nivel;
    public Text Tiempo;
    public GameObject FondoGanar;
    public GameObject FondoPerder;
    public bool GameOver;
    public bool GameWin;

    private const int NIVELES = 3;
    private const float SEGUNDOS_POR_NIVEL = 60;
    private const float ESPERA_VOLTEO = 1;

    private float tiempoRestante;
    private float esperaVolteo;
    private GameObject primera;
    private GameObject segunda;

    void Start()
    {
        Puntaje.text = "0";
        Nivel.text = "1";
        Repartir();
    }

    void Update()
    {
        if (GameOver || GameWin)
            return;
        if (segunda != null)
        {
            esperaVolteo -= Time.deltaTime;
            if (esperaVolteo <= 0)
            {
                Voltear(primera, false);
                Voltear(segunda, false);
                primera = null;
                segunda = null;
            }
        }
        tiempoRestante -= Time.deltaTime;
        Tiempo.text = Mathf.CeilToInt(tiempoRestante).ToString();
        if (tiempoRestante <= 0)
            GameOver = true;
    }

    public void SetState(GameObject ficha)
    {
        if (GameOver || GameWin || segunda != null || Anverso(ficha).enabled)
            return;
        Voltear(ficha, true);
        if (primera == null)
        {
            primera = ficha;
            return;
        }
        if (Anverso(primera).sprite != Anverso(ficha).sprite)
        {
            segunda = ficha;
            esperaVolteo = ESPERA_VOLTEO;
            return;
        }
        primera = null;
        int nivel = int.Parse(Nivel.text);
        Puntaje.text = (int.Parse(Puntaje.text) + 10 * nivel).ToString();
        foreach (GameObject otra in Fichas)
        {
            if (!Anverso(otra).enabled)
                return;
        }
        if (nivel == NIVELES)
        {
            GameWin = true;
            return;
        }
        Nivel.text = (nivel + 1).ToString();
        Repartir();
    }

    /// <summary>
    /// Shuffles the places of the cards, turns them face down and restarts the level's time.
    /// </summary>
    private void Repartir()
    {
        tiempoRestante = SEGUNDOS_POR_NIVEL;
        for (int i = 0; i < Fichas.Length; i++)
        {
            int j = Random.Range(i, Fichas.Length);
            Vector3 lugar = Fichas[i].transform.localPosition;
            Fichas[i].transform.localPosition = Fichas[j].transform.localPosition;
            Fichas[j].transform.localPosition = lugar;
        }
        foreach (GameObject ficha in Fichas)
            Voltear(ficha, false);
    }

    private Image Anverso(GameObject ficha)
    {
        return ficha.transform.Find("Anverso").GetComponent<Image>();
    }

    private void Voltear(GameObject ficha, bool bocaArriba)
    {
        Anverso(ficha).enabled = bocaArriba;
    }
}
