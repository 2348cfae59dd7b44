using UnityEngine;

/// <summary>
/// Sliding puzzle: cuts the picture of SliderMain's puzzle material into square tiles under
/// "puzzle", shuffles them by legal moves, and slides a tapped tile that is beside the gap. Tiles
/// fill a one-unit square centred on "puzzle"; the gap starts in the bottom right cell.
/// </summary>
public class DemoSlide : MonoBehaviour
{
    [System.Serializable]
    public class SlidingPuzzle
    {
        public bool Solved;
        public Texture2D image;
    }

    public SlidingPuzzle slidingPuzzle = new SlidingPuzzle();
    public GameObject puzzle;

    private int lado = 2;
    private GameObject[] piezas;
    // The tile in each cell, -1 in the gap.
    private int[] casillas;
    private int hueco;

    void Start()
    {
        SliderMain main = GetComponent<SliderMain>();
        slidingPuzzle.image = (Texture2D)main.puzzle.mainTexture;
        puzzle.transform.FindChild("grid").GetComponent<MeshRenderer>().material = main.grid;
        Pieces();
        Puzzle();
    }

    void Update()
    {
        if (slidingPuzzle.Solved || !Input.GetMouseButtonUp(0))
            return;
        Vector3 toque = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        for (int d = 0; d < 4; d++)
        {
            int celda = Vecina(hueco, d);
            if (celda < 0)
                continue;
            Transform pieza = piezas[casillas[celda]].transform;
            toque.z = pieza.position.z;
            if (pieza.GetComponent<MeshCollider>().bounds.Contains(toque))
            {
                Mover(celda);
                slidingPuzzle.Solved = Resuelto();
                return;
            }
        }
    }

    /// <summary>
    /// Cuts the picture into the next level's tiles, one more row and column than before, in order.
    /// </summary>
    public void Pieces()
    {
        if (piezas != null)
        {
            foreach (GameObject vieja in piezas)
                Destroy(vieja);
        }
        lado++;
        int ancho = slidingPuzzle.image.width / lado, alto = slidingPuzzle.image.height / lado;
        piezas = new GameObject[lado * lado - 1];
        casillas = new int[lado * lado];
        for (int i = 0; i < piezas.Length; i++)
        {
            Texture2D corte = new Texture2D(ancho, alto);
            corte.SetPixels(slidingPuzzle.image.GetPixels(i % lado * ancho, (lado - 1 - i / lado) * alto, ancho, alto));
            corte.Apply();
            piezas[i] = new GameObject("pieza" + i, typeof(MeshRenderer), typeof(MeshCollider));
            piezas[i].GetComponent<MeshRenderer>().material = new Material(GetComponent<SliderMain>().puzzle);
            piezas[i].GetComponent<MeshRenderer>().material.mainTexture = corte;
            piezas[i].transform.SetParent(puzzle.transform, false);
            piezas[i].transform.localScale = new Vector3(1f / lado, 1f / lado, 1);
            casillas[i] = i;
        }
        hueco = piezas.Length;
        casillas[hueco] = -1;
        Colocar();
    }

    /// <summary>
    /// Deals a shuffle made of random legal moves of the gap, so it can always be solved.
    /// </summary>
    public void Puzzle()
    {
        do
        {
            for (int m = 0; m < 50 * lado; m++)
            {
                int celda = Vecina(hueco, Random.Range(0, 4));
                if (celda >= 0)
                    Mover(celda);
            }
        } while (Resuelto());
        slidingPuzzle.Solved = false;
    }

    private int Vecina(int celda, int direccion)
    {
        int fila = celda / lado, columna = celda % lado;
        if (direccion == 0 && fila > 0) return celda - lado;
        if (direccion == 1 && fila < lado - 1) return celda + lado;
        if (direccion == 2 && columna > 0) return celda - 1;
        if (direccion == 3 && columna < lado - 1) return celda + 1;
        return -1;
    }

    private void Mover(int celda)
    {
        casillas[hueco] = casillas[celda];
        casillas[celda] = -1;
        hueco = celda;
        Colocar();
    }

    private void Colocar()
    {
        for (int celda = 0; celda < casillas.Length; celda++)
        {
            if (casillas[celda] >= 0)
                piezas[casillas[celda]].transform.localPosition = new Vector3((celda % lado + 0.5f) / lado - 0.5f, 0.5f - (celda / lado + 0.5f) / lado, 0);
        }
    }

    private bool Resuelto()
    {
        for (int celda = 0; celda < piezas.Length; celda++)
        {
            if (casillas[celda] != celda)
                return false;
        }
        return true;
    }
}
