/*
 * Static helpers for UI and game data. Some put sprites from UIStatus arrays into Images by index,
 * one works out a crop's display shape from elapsed time against its Conf.crop stages, and the
 * rest are fixed id tables. The id tables chain: PetInBuildId turns a pet id into a build id,
 * which FeedInBuild and getPetName take as input.
 */
using common;
using entity;
using UnityEngine;
using UnityEngine.UI;

public class Tools {

	public static void setVip(Image img,int level) {
		img.sprite = UIStatus.instance.__spr_vip[level];
	}

	public static void setMonth(Image img,int month) {
		img.sprite = UIStatus.instance.__spr_month[month];
	}

	public static void setGender(Image img,int gender){
		if(gender == 1){
			img.sprite = UIStatus.instance.__spr_gender[1];
		}else{
			img.sprite = UIStatus.instance.__spr_gender[0];
		}
	}

	/// <summary>
	/// Clamps the index to 0..7 before indexing, so a value of 9 shows avatar 7. setVip and
	/// setMonth have no such clamp.
	/// </summary>
	public static void setAvatar(Image img,int index){
		if(index <= 0)index = 0;
		if (index >= 7)index = 7;
		img.sprite = UIStatus.instance.__spr_avatar[index];
	}

    /// <summary>
    /// 获取植物状态图片
    /// </summary>
    public static string getCropShape(long etime, int args1)
    {
        CropVo vo = Conf.crop(args1);

        // Elapsed time plus one is tested from the last stage down, so the latest stage reached
        // wins. With time2=60, time3=120 and 59 elapsed, 60 is at least time2 but below time3,
        // giving shape2.
        if (Util.dt2time() - etime + 1 >= vo.time4)
        { //skip one second process
            return vo.shape4;
        }
        else if (Util.dt2time() - etime + 1 >= vo.time3)
        {
            return vo.shape3;
        }
        else if (Util.dt2time() - etime + 1 >= vo.time2)
        {
            return vo.shape2;
        }
        else if (Util.dt2time() - etime + 1 >= vo.time1)
        {
            return vo.shape1;
        }
        // Returned when not even time1 has passed.
        return string.Empty;
    }

	public static string getPriceIcon(int priceType){
		switch (priceType) {
		case 2:
			return "Icon_Diamonds";
		case 3:
			return "Icon_Gold";
		default:
			return string.Empty;
		}
	}

	public static void setPriceIcon(Image img,int type){
		common.Atlas.setName (img, getPriceIcon(type));
	}

    /// <summary>
    /// Ids 100 to 107 map to "01" through "08". Any other id falls back to "01".
    /// </summary>
    public static string RoleStyleById(int id){
        switch (id)
        {
            case 100:
                return "01";
            case 101:
                return "02";
            case 102:
                return "03";
            case 103:
                return "04";
            case 104:
                return "05";
            case 105:
                return "06";
            case 106:
                return "07";
            case 107:
                return "08";
        }
        return "01";
    }
    
    /// <summary>
    /// Pet ids 301 to 305 map to build ids 3001 to 3005. Any other id gives 0, which FeedInBuild
    /// also maps to 0.
    /// </summary>
    public static int PetInBuildId(int petId)
    {
        switch (petId)
        {
            case 301:
                return 3001;
            case 302:
                return 3002;
            case 303:
                return 3003;
            case 304:
                return 3004;
            case 305:
                return 3005;
        }
        return 0;
    }

    public static int FeedInBuild(int buildId)
    {
        switch (buildId)
        {
            case 3001:
                return 1019;
            case 3002:
                return 1020;
            case 3003:
                return 1021;
            case 3004:
                return 1022;
            case 3005:
                return 1023;
        }
        return 0;
    }

    public static string getPetName(int buildId){
        switch (buildId)
        {
            case 3001:
                return "鸡";
            case 3002:
                return "奶牛";
            case 3003:
                return "猪";
            case 3004:
                return "绵羊";
            case 3005:
                return "山羊";
        }
        return string.Empty;

    }
}
