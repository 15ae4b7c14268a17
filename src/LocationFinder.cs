/*
 * Reads the device position on request. GetLocation stores a callback and starts a routine that
 * checks permission, runs LoadGpsData to start, wait for and stop the location service, then calls
 * the callback. The outcome is left in SearchState. CreateGeoSearchRange turns
 * Input.location.lastData and a server-set distance into a latitude/longitude box.
 */
using System;
using System.Collections;
using UnityEngine;
using Mirabex;

public class LocationFinder : MonoBehaviour, IManager
{
	// 最大待機時間
	private const int MAX_WAIT = 2;
	// 最大リトライ回数
	private const int MAX_RETRY = 10;
	// 地球の半径
	private const double EARTH_RADIUS = 6378137.0;
	// 緯度経度1秒の単位
	private const double RADIUS_PER_SECOND = 1 / 3600.0;
	// 緯度1秒で進む距離
	private const double DISTANCE_PER_SECOND_FOR_LATITUDE = 30.922080775909325;

	private int maxWait;
	private int maxRetry = MAX_RETRY;

	private int maxWaitBackup;

	private State searchState;
	public State SearchState
	{
		get{ return searchState; }
	}
	
	private Action LocationFindCallback;
	
	void Start()
	{
		Toolbox.LocationFinder = this;
	}

	public void GetLocation(Action cb)
	{
		LocationFindCallback = cb;
		StartCoroutine(GetLocationRoutine());
	}
	
	public IEnumerator GetLocationRoutine()
	{
		searchState = State.Search;
		
		if(!Input.location.isEnabledByUser) {
			searchState = State.NotEnable;
			if(LocationFindCallback != null) {
				LocationFindCallback();
			}
			yield break;
		}
		
		maxWait = MAX_WAIT;
		maxWaitBackup = MAX_WAIT;
		maxRetry = MAX_RETRY;
		yield return StartCoroutine(LoadGpsData());
		
		if(LocationFindCallback != null) {
			LocationFindCallback();
		}
	}

	private IEnumerator LoadGpsData()
	{
		Input.location.Start();
		
		// Polls once a second while the service is initialising, at most MAX_WAIT (2) times; a
		// count of 0 is treated as Timeout.
		while(Input.location.status == LocationServiceStatus.Initializing && 0 < maxWait) {
			yield return new WaitForSeconds(1);
			maxWait--;
		}
		
		if(maxWait < 1) {
			Input.location.Stop();
			searchState = State.Timeout;
			yield break;
		}
		
		maxWait = maxWaitBackup;
		
		if(Input.location.status == LocationServiceStatus.Failed) {
			// With MAX_RETRY at 10, the tenth failure drops the count to 0 and ends in Failed, so
			// there are at most ten starts. maxWait was restored above, so each start gets the
			// full wait.
			--maxRetry;
			if(0 < maxRetry) {
				Input.location.Stop();
				yield return StartCoroutine(LoadGpsData());
				yield break;
			}
			Input.location.Stop();
			searchState = State.Failed;
			yield break;
		}
		
		Input.location.Stop();
		searchState = State.Find;
	}

	private MultiLobbySearch CreateGeoSearchRange()
	{
		// 現在地の緯度経度幅の計算
		// 事前に計算しておく(仕様として、たかがGPSなので縦と横には精度の課が見られても良い)
		double sqrtLat = EARTH_RADIUS * Mathd.Cos(Input.location.lastData.latitude / 180f * Mathf.PI) * 2d * Mathf.PI;
		
		double radiusPerSecond = sqrtLat / (360.0 * 60.0 * 60.0);
		
		// Distance divided by meters per arc-second, times 1/3600, gives degrees; 30.922 m is the
		// equator length divided by 1,296,000 arc-seconds. For 1000 m this is about 0.00898° of
		// latitude; at 60°, with 15.46 m per arc-second, it is about 0.01797° of longitude.
		double fixedEarthRadiusLat = Mirabex.Data.Static.ServerSystemParam.getInt(ServerSystemParam.Type.multi_lobby_search_range) / DISTANCE_PER_SECOND_FOR_LATITUDE * RADIUS_PER_SECOND;
		double fixedEarthRadiusLon = Mirabex.Data.Static.ServerSystemParam.getInt(ServerSystemParam.Type.multi_lobby_search_range) / radiusPerSecond * RADIUS_PER_SECOND;

		return new MultiLobbySearch()
		{
			Latitude = Input.location.lastData.latitude,
			Longitude = Input.location.lastData.longitude,
			StartLatitude = (float)(Input.location.lastData.latitude - fixedEarthRadiusLat),
			StartLongitude = (float)(Input.location.lastData.longitude - fixedEarthRadiusLon),
			EndLatitude = (float)(Input.location.lastData.latitude + fixedEarthRadiusLat),
			EndLongitude = (float)(Input.location.lastData.longitude + fixedEarthRadiusLon)
		};
	}
	
	public enum State
	{
		Wait = 0,
		Search,
		Find = 100,
		NotEnable,
		Timeout,
		Failed,
	}
	
	public enum Type
	{
		Insert = 0,
		SearchGEORange,
	}
}
