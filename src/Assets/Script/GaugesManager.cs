/*
 * Builds and animates a vertical column of water gauges, one per row counted by
 * SaveVar.Instance.yPipes, plus a fixed bottom gauge and top gauge. GaugeGenerator creates the row
 * gauges into l_allGaugeSelected, then Remplissage or Vidage fills or drains one gauge by index
 * and starts WaterDelay. WaterDelay advances currentGauge and calls the same kind of step again,
 * so water moves gauge by gauge until the index passes the list. ClearAll destroys the generated
 * gauges and empties the fixed ones, and ChangeColor repaints the child bars with the current
 * water colour.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EnergyBarToolkit;
using UnityEngine;

public class GaugesManager : MonoBehaviour
{
	public List<GameObject> stock;
	public Transform t_stock;
	
	public Transform t_topGauge;
	public Transform t_botGauge;
	
	public GameObject pref_select;
	public GameObject pref_valve;

	public bool b_isStartGauge;
	public bool b_isRightGauge;

	GameObject pref_gaugeSelected;

	/// <summary>
	/// Index the fill or drain chain has reached: -1 targets the bottom gauge, Count targets the
	/// top gauge, and WaterDelay stops advancing at Count.
	/// </summary>
	public int currentGauge;
	public List<GameObject> l_allGaugeSelected;
	
	void Start ()
	{	
	}

	void Update ()
	{
	}

	public void GaugeGenerator()
	{
		l_allGaugeSelected = new List<GameObject>();
		
		if(b_isRightGauge)
		{
			t_topGauge.GetComponent<FilledRenderer3D>().textureBarColor = GameManager.Instance.c_startWaterColor;
		}

		t_botGauge.GetComponent<FilledRenderer3D>().textureBarColor = GameManager.Instance.c_startWaterColor;
		
		// Runs yPipes+1 times: the first yPipes passes create row gauges, and the last pass places
		// the top gauge. With yPipes 4, rows sit at local y 0.5 to 3.5 and the top gauge at 4.5.
		for (int i = 0; i < SaveVar.Instance.yPipes+1; i++)
		{
			if(i < SaveVar.Instance.yPipes)
			{
				if(b_isStartGauge == true)
				{
					if(!SaveVar.Instance.isArcadeMode)
					{
						// The start row is counted from the opposite end, while the end row below
						// uses v2_endPoint.y directly. With yPipes 5 and start y 1, row 3 gets the
						// valve.
						if(i == SaveVar.Instance.yPipes-1-LevelGenerator.Instance.v2_startPoint.y)
						{
							pref_gaugeSelected = pref_valve;
						}
						else
						{
							pref_gaugeSelected = pref_select;
						}
					}
					else
					{
						// In arcade mode every row gets the valve prefab.
						pref_gaugeSelected = pref_valve;
					}
				}
				else
				{
					if(!SaveVar.Instance.isArcadeMode)
					{
						if(i == LevelGenerator.Instance.v2_endPoint.y)
						{
							pref_gaugeSelected = pref_valve;
						}
						else
						{
							pref_gaugeSelected = pref_select;
						}
					}
					else
					{
						pref_gaugeSelected = pref_valve;
					}
				}
				
				GameObject gauge = (GameObject)Instantiate(pref_gaugeSelected, Vector3.zero, Quaternion.identity);
				gauge.GetComponent<FilledRenderer3D>().effectSmoothChangeSpeed = GameManager.Instance.f_WaterSpeed;
				gauge.GetComponent<FilledRenderer3D>().textureBarColor = GameManager.Instance.c_startWaterColor;

				// Start gauges shrink toward the bottom and animate only when draining, while end
				// gauges grow upward and animate only when filling.
				if(b_isStartGauge == true)
				{
					gauge.GetComponent<FilledRenderer3D>().growDirection = EnergyBarBase.GrowDirection.TopToBottom;
					gauge.GetComponent<FilledRenderer3D>().effectSmoothChangeDirection = EnergyBarBase.SmoothDirection.OnlyWhenDecreasing;
					gauge.GetComponent<FilledRenderer3D>().enabled = true;
				}
				else
				{
					gauge.GetComponent<FilledRenderer3D>().growDirection = EnergyBarBase.GrowDirection.BottomToTop;
					gauge.GetComponent<FilledRenderer3D>().effectSmoothChangeDirection = EnergyBarBase.SmoothDirection.OnlyWhenIncreasing;
				}
				
				l_allGaugeSelected.Add(gauge);

				// Only prefabs with a BoxCollider get their layer set, and start and end gauges
				// get different layers.
				if(gauge.GetComponent<BoxCollider>() != null)
				{
					if(b_isStartGauge == true)
					{
						gauge.layer = 9;
					}
					else
					{
						gauge.layer = 11;
					}
				}
				
				gauge.transform.parent = transform;
				gauge.transform.localPosition = new Vector3(0.5f, 0.5f+i, 0);
				gauge.transform.localEulerAngles = new Vector3(0,0,0);
				gauge.transform.localScale = new Vector3(t_topGauge.transform.localScale.x, t_topGauge.transform.localScale.y+0.000085f, t_topGauge.transform.localScale.z);

				// Start rows begin full so that Vidage can drain them.
				if(b_isStartGauge == true)
				{
					gauge.GetComponent<EnergyBar>().valueCurrent = 100;
				}
			}
			else
			{
				t_topGauge.localPosition = new Vector3(0.5f, 0.5f+i, 0);

				if(b_isStartGauge == true)
				{
					// For a right start gauge, the bottom gauge begins full and the top gauge at
					// 75; otherwise only the bottom gauge is set, at 75.
					if(b_isRightGauge)
					{
						t_botGauge.GetComponent<FilledRenderer3D>().enabled = true;
						t_botGauge.GetComponent<EnergyBar>().valueCurrent = 100;
						
						t_topGauge.GetComponent<FilledRenderer3D>().enabled = true;
						t_topGauge.GetComponent<EnergyBar>().valueCurrent = 75;
					}
					else
					{
						t_botGauge.GetComponent<FilledRenderer3D>().enabled = true;
						t_botGauge.GetComponent<EnergyBar>().valueCurrent = 75;
					}
				}
			}
		}
	}

	public void ClearAll()
	{
		for (int i = 0; i < l_allGaugeSelected.Count; i++)
		{
			Destroy(l_allGaugeSelected[i]);
		}

		// The list is emptied so that later index checks in Remplissage and Vidage see no
		// destroyed objects.
		l_allGaugeSelected.Clear();
		
		t_botGauge.GetComponent<EnergyBar>().valueCurrent = 0;

		if(b_isRightGauge)
		{
			t_topGauge.GetComponent<EnergyBar>().valueCurrent = 0;
		}
	}

	/// <summary>
	/// Below 0 this fills the bottom gauge, and past the last index it fills the top gauge, but
	/// only for a right gauge. Otherwise it fills row i. The next step is then scheduled after
	/// 1/f_WaterSpeed seconds, so a speed of 2 gives 0.5 s.
	/// </summary>
	public void Remplissage(int i)
	{
		if(i < 0)
		{
			t_botGauge.GetComponent<FilledRenderer3D>().enabled = true;
			t_botGauge.GetComponent<EnergyBar>().valueCurrent = 100;
		}
		else if(i > l_allGaugeSelected.Count-1)
		{
			if(b_isRightGauge)
			{
				t_topGauge.GetComponent<FilledRenderer3D>().enabled = true;
				t_topGauge.GetComponent<EnergyBar>().valueCurrent = 100;
			}
		}
		else
		{
			l_allGaugeSelected[i].GetComponent<FilledRenderer3D>().enabled = true;
			l_allGaugeSelected[i].GetComponent<EnergyBar>().valueCurrent = 100;
		}

		StartCoroutine(WaterDelay(1/GameManager.Instance.f_WaterSpeed));
	}

	public void Vidage(int i)
	{
		if(i < 0)
		{
			t_botGauge.GetComponent<EnergyBar>().valueCurrent = 0;
		}
		else if(i > l_allGaugeSelected.Count-1)
		{
			if(b_isRightGauge)
			{
				t_topGauge.GetComponent<EnergyBar>().valueCurrent = 0;
			}
		}
		else
		{
			l_allGaugeSelected[i].GetComponent<EnergyBar>().valueCurrent = 0;
		}

		StartCoroutine(WaterDelay(1/GameManager.Instance.f_WaterSpeed));
	}

	/// <summary>
	/// Start gauges continue draining and end gauges continue filling. With 3 rows and currentGauge
	/// at -1, the chain visits 0, 1, 2 and then 3, which is the top gauge. At 3 the check fails and
	/// the chain ends.
	/// </summary>
	IEnumerator WaterDelay(float delay)
	{
		yield return new WaitForSeconds(delay);

		if(b_isStartGauge == true)
		{
			if(currentGauge < l_allGaugeSelected.Count)
			{
				currentGauge++;
				Vidage(currentGauge);
			}
		}
		else
		{
			if(currentGauge < l_allGaugeSelected.Count)
			{
				currentGauge++;
				Remplissage(currentGauge);
			}
		}
	}

	public void ChangeColor()
	{
		FilledRenderer3D[] filledRenderers = GetComponentsInChildren<FilledRenderer3D>();
		for (int i = 0; i < filledRenderers.Length; i++)
		{
			filledRenderers[i].textureBarColor = GameManager.Instance.c_startWaterColor;
		}
	}
}
