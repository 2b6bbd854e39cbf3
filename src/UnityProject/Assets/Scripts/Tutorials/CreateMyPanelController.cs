/*
 * Model-view-controller plumbing for screens. A View creates its controller at run time by adding
 * the component type named by a prefix plus "Controller" or "SubController" to the GameObject
 * named ControllerContainer, links itself as that controller's view and lets it build a model. On
 * enable a view pushes the current language and forwards activation to its controller. Model
 * offers a lazily created singleton.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


    public class Model : MonoBehaviour {
        static Model _data;
        /// <summary>
        /// First access, or access after the stored instance was destroyed, creates a GameObject
        /// named Model carrying a Model component.
        /// </summary>
        public static Model Instance {
            get {
                //データが無かったら新しく作る（一度だけの処理）
                if (_data == null) _data = new GameObject("Model").AddComponent<Model>();
                return _data;
            }
        }
    }
    //任意のViewとセットで使うサブコントローラー
    public class SubController : Controller {

        //任意のViewとセットで使うサブコントローラー。モデルは自動生成もできるが外部から提供することも可能
        public void SetSubController(View view, string modelName, bool shareModel = false) {
            MyView = view;
            //モデルを共有したいときはこのメソッドを使う前にmydataStoreにモデルを格納しておく
            if (!shareModel) _myData = (Model)Activator.CreateInstance(Type.GetType(modelName + "Model"));
        }
    }

    public class View : MonoBehaviour {

        protected Controller _myController;

        public Transform Portrait;
        public Transform Landscape;
        //メインコントローラーを作る
        protected virtual void createController(string controllerName) {
            // Type.GetType takes the plain name, so "Title" resolves TitleController; the new
            // controller then builds TitleModel through CreateModel.
            _myController = (Controller)((GameObject.Find("ControllerContainer")).AddComponent(Type.GetType(controllerName + "Controller")));
            _myController.MyView = this;
            _myController.CreateModel(controllerName);
        }
        //サブコントローラーを作る
        protected virtual SubController createSubController(string controllerName, bool shareModel = false) {
            SubController sc = (SubController)((GameObject.Find("ControllerContainer")).AddComponent(Type.GetType(controllerName + "SubController")));
            sc.SetSubController(this, controllerName, shareModel);
            return sc;
        }
        //現在のアクティブかどうかを検知するメソッド
        public virtual void OnActive() {
            // Unity's object truth test is false for both null and destroyed controllers, so a
            // view without a controller skips this.
            if (this._myController) {
                _myController.OnActive();
            }
        }
        public virtual void UpdateLang(List<string[]> lang, int index)
        {

        }

        /// <summary>
        /// Language is refreshed before activation is forwarded; when VersionSelect has no instance
        /// only activation runs.
        /// </summary>
        private void OnEnable()
        {
            if (VersionSelect.Instance != null)
                UpdateLang(VersionSelect.Instance.GetLangContext(), VersionSelect.Instance.GetLangIndex());
            OnActive();
        }

    }
